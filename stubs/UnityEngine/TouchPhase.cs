// Stand-in for UnityEngine.TouchPhase: the stage of a finger's touch.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1
    }
}
