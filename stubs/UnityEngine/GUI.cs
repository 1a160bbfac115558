// Stand-in for UnityEngine.GUI (immediate-mode GUI): keeps the skin; Box and Label draw nothing.
namespace UnityEngine
{
    public class GUI
    {
        private static GUISkin currentSkin;

        public static GUISkin skin
        {
            get
            {
                if (currentSkin == null)
                {
                    currentSkin = ScriptableObject.CreateInstance<GUISkin>();
                }
                return currentSkin;
            }
            set { currentSkin = value; }
        }

        internal static void HostReset()
        {
            currentSkin = null;
        }

        /// <summary>
        /// Box and Label draw nothing in this stub, unlike Unity, which draws them during OnGUI.
        /// </summary>
        public static void Box(Rect position, GUIContent content)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}
