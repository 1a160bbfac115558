// Stand-in for UnityEngine.Time: frame and fixed-step time, advanced by the host side (EngineHost).
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double fixedTimeD;
        internal static double unscaledTimeD;
        internal static double realtimeD;
        internal static float frameDelta;
        internal static float unscaledFrameDelta;
        internal static bool inFixedStep;
        private static float scale = 1f;
        private static float fixedDelta = 0.02f;

        public static float time
        {
            get { return inFixedStep ? (float)fixedTimeD : (float)timeD; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDelta : frameDelta; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
            set { fixedDelta = value > 0.0001f ? value : 0.0001f; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeD; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledFrameDelta; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)realtimeD; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        /// <summary>
        /// This property is internal here, while Unity's Time.frameCount is public and read-only.
        /// </summary>
        internal static int frameCount { get; set; }

        internal static void Reset()
        {
            timeD = 0;
            fixedTimeD = 0;
            unscaledTimeD = 0;
            realtimeD = 0;
            frameDelta = 0f;
            unscaledFrameDelta = 0f;
            inFixedStep = false;
            scale = 1f;
            fixedDelta = 0.02f;
            frameCount = 0;
        }
    }
}
