// Stand-in for UnityEngine.Playables.FrameData: the frame information handed to a behaviour's callbacks.
namespace UnityEngine.Playables
{
    public struct FrameData
    {
    }
}
