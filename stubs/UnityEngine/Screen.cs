// Stand-in for UnityEngine.Screen: the size, density and orientation of the screen; the host side sets them.
namespace UnityEngine
{
    public sealed class Screen
    {
        private static int screenWidth = 1920;
        private static int screenHeight = 1080;
        private static float screenDpi = 160f;
        private static ScreenOrientation screenOrientation = ScreenOrientation.LandscapeLeft;

        /// <summary>
        /// Width and height stay at 1920 by 1080 in this stub, while Unity reports the current
        /// screen or window size.
        /// </summary>
        public static int width => screenWidth;

        public static int height => screenHeight;

        public static float dpi => screenDpi;

        public static ScreenOrientation orientation
        {
            get { return screenOrientation; }
            set { screenOrientation = value; }
        }

        internal static void HostSetDpi(float dpi)
        {
            screenDpi = dpi;
        }

        internal static void HostReset()
        {
            screenWidth = 1920;
            screenHeight = 1080;
            screenDpi = 160f;
            screenOrientation = ScreenOrientation.LandscapeLeft;
        }
    }
}
