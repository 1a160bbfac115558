// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation: the operation a coroutine waits on while a web request runs.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        internal UnityWebRequest webRequest { get; private set; }

        public override float progress
        {
            get { return webRequest.isDone ? 1f : Mathf.Max(0f, webRequest.downloadProgress); }
        }

        internal override bool IsDone()
        {
            return webRequest.isDone;
        }
    }
}
