// Stand-in for UnityEngine.ParticleSystem.MainModule: a view on the system's main settings (writes go to the system).
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.mainDuration; }
                // Applied even while the system is playing in this stub; Unity refuses a duration
                // change during play.
                set { system.mainDuration = value; }
            }

            public bool playOnAwake
            {
                get { return system.mainPlayOnAwake; }
                set { system.mainPlayOnAwake = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return system.mainStartSpeed; }
                set { system.mainStartSpeed = value; }
            }
        }
    }
}
