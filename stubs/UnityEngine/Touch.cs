// Stand-in for UnityEngine.Touch: one finger on the screen, as the host side reports it.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }
}
