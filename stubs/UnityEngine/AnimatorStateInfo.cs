// Stand-in for UnityEngine.AnimatorStateInfo: the current state of an Animator layer.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private const string BaseLayerPrefix = "Base Layer.";

        private readonly int hash;
        private readonly float time;
        private readonly float stateLength;

        internal AnimatorStateInfo(int hash, float normalizedTime, float length)
        {
            this.hash = hash;
            time = normalizedTime;
            stateLength = length;
        }

        /// <summary>
        /// This is the hash Play was given, with no layer prefix added, unlike Unity's full-path
        /// hash.
        /// </summary>
        public int fullPathHash => hash;

        public float normalizedTime => time;

        public bool IsName(string name)
        {
            if (name == null)
            {
                return false;
            }
            if (Animator.StringToHash(name) == hash)
            {
                return true;
            }
            return name.StartsWith(BaseLayerPrefix) && Animator.StringToHash(name.Substring(BaseLayerPrefix.Length)) == hash;
        }
    }
}
