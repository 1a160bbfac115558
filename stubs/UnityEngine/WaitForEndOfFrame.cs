// Stand-in for UnityEngine.WaitForEndOfFrame: makes a coroutine wait until the end of the frame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
