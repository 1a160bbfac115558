// Stand-in for UnityEngine.Collider2D: the shared part of 2D colliders (trigger flag, offset, placement in the world).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private bool m_IsTrigger;
        private Vector2 m_Offset;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        /// <summary>
        /// Internal here, unlike Unity, where Collider2D.attachedRigidbody is public; the search
        /// returns the first Rigidbody2D on this object or its parents.
        /// </summary>
        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }

        internal virtual Physics2D.Shape GetShape()
        {
            return null;
        }

        internal Vector2 LocalToWorldPoint(Vector2 point)
        {
            Vector3 p = point;
            Transform t = transform;
            while (t != null)
            {
                p = t.localRotation * Vector3.Scale(t.localScale, p) + t.localPosition;
                t = t.parent;
            }
            return p;
        }

        internal Vector2 LocalToWorldVector(Vector2 vector)
        {
            Vector3 v = vector;
            Transform t = transform;
            while (t != null)
            {
                v = t.localRotation * Vector3.Scale(t.localScale, v);
                t = t.parent;
            }
            return v;
        }
    }
}
