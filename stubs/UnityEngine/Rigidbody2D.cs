// Stand-in for UnityEngine.Rigidbody2D: keeps its settings and velocity; there is no dynamics simulation.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        private bool m_Sleeping;

        public Vector2 velocity { get; set; }
        internal float mass { get; set; } = 1f;
        internal bool simulated { get; set; } = true;

        public bool isKinematic
        {
            get { return m_BodyType == RigidbodyType2D.Kinematic; }
            set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            float m = mass > 0f ? mass : 1f;
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / m;
            }
            else
            {
                // Velocity changes here at once, whereas Unity applies an added force during the
                // next physics step.
                velocity += force / m * Time.fixedDeltaTime;
            }
            m_Sleeping = false;
        }

        public void Sleep()
        {
            m_Sleeping = true;
        }
    }
}
