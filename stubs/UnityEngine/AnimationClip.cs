// Stand-in for UnityEngine.AnimationClip: a named clip with a length in seconds (no curves).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // The engine computes length from the clip's curves; with no curves the stand-in keeps a settable length (1 s by default).
        public float length { get; set; } = 1f;
    }
}
