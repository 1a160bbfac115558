// Stand-in for UnityEngine.ParticleSystem: keeps its settings and whether it is playing; emits nothing.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        private bool playing;
        internal float mainDuration = 5f;
        internal bool mainPlayOnAwake = true;
        internal MinMaxCurve mainStartSpeed = new MinMaxCurve(5f);

        public MainModule main => new MainModule(this);

        public bool isPlaying => playing;

        public Color startColor { get; set; } = Color.white;

        public void Play(bool withChildren = true)
        {
            ForEach(withChildren, system => system.playing = true);
        }

        public void Stop(bool withChildren = true)
        {
            ForEach(withChildren, system => system.playing = false);
        }

        /// <summary>
        /// The body is empty because this stub never emits particles; Unity's Clear removes all
        /// live particles of the system, and of its children when asked.
        /// </summary>
        public void Clear(bool withChildren = true)
        {
        }

        private void ForEach(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren)
            {
                action(this);
                return;
            }
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
            {
                action(system);
            }
        }
    }
}
