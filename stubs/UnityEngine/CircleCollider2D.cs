// Stand-in for UnityEngine.CircleCollider2D: a circle of the given radius around the offset, placed by its transform.
namespace UnityEngine
{
    public sealed class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Physics2D.Shape GetShape()
        {
            float sx = LocalToWorldVector(Vector2.right).magnitude;
            float sy = LocalToWorldVector(Vector2.up).magnitude;
            return Physics2D.Shape.Circle(LocalToWorldPoint(offset), m_Radius * Mathf.Max(sx, sy));
        }
    }
}
