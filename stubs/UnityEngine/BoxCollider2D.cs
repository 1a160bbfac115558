// Stand-in for UnityEngine.BoxCollider2D: a box of the given size around the offset, placed by its transform.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// Gives only the four corners, whereas Unity also rounds the box outward by edgeRadius,
        /// which this stub lacks.
        /// </summary>
        internal override Physics2D.Shape GetShape()
        {
            float hx = m_Size.x / 2f;
            float hy = m_Size.y / 2f;
            Vector2 o = offset;
            return Physics2D.Shape.Polygon(new Vector2[]
            {
                LocalToWorldPoint(new Vector2(o.x - hx, o.y - hy)),
                LocalToWorldPoint(new Vector2(o.x + hx, o.y - hy)),
                LocalToWorldPoint(new Vector2(o.x + hx, o.y + hy)),
                LocalToWorldPoint(new Vector2(o.x - hx, o.y + hy))
            });
        }
    }
}
