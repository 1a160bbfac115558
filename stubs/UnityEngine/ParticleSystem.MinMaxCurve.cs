// Stand-in for UnityEngine.ParticleSystem.MinMaxCurve: a constant or a range between two constants.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public struct MinMaxCurve
        {
            internal MinMaxCurve(float constant)
            {
                constantMin = 0f;
                constantMax = constant;
            }

            public float constantMin { get; set; }

            public float constantMax { get; set; }
        }
    }
}
