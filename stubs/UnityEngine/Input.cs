// Stand-in for UnityEngine.Input: keys, axes, mouse and touches as the host side sets them; what the host sets is taken at the start of the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        private static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> hostAxes = new Dictionary<string, float>();
        private static Touch[] hostTouches = new Touch[0];
        private static Vector3 hostMousePosition;
        private static readonly bool[] hostMouseButtons = new bool[3];

        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        private static Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] frameTouches = new Touch[0];
        private static Vector3 frameMousePosition;
        private static bool[] mouseButtons = new bool[3];
        private static bool[] previousMouseButtons = new bool[3];

        public static Vector3 mousePosition => frameMousePosition;

        public static Touch[] touches => (Touch[])frameTouches.Clone();

        public static bool GetKeyUp(KeyCode key)
        {
            return !keys.Contains(key) && previousKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < mouseButtons.Length && mouseButtons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetMouseButton(button) && !previousMouseButtons[button];
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis the host never set reads 0 here, whereas Unity throws an ArgumentException
            // for an axis that is not set up.
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        internal static void HostBeginFrame()
        {
            previousKeys = keys;
            keys = new HashSet<KeyCode>(hostKeys);
            axes = new Dictionary<string, float>(hostAxes);
            frameTouches = (Touch[])hostTouches.Clone();
            frameMousePosition = hostMousePosition;
            previousMouseButtons = mouseButtons;
            mouseButtons = (bool[])hostMouseButtons.Clone();
        }

        internal static void HostSetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                hostKeys.Add(key);
            }
            else
            {
                hostKeys.Remove(key);
            }
        }

        internal static void HostSetAxis(string axis, float value)
        {
            hostAxes[axis] = value;
        }

        internal static void HostSetTouches(Touch[] touches)
        {
            hostTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        internal static void HostSetMouse(Vector3 position, bool leftButtonPressed)
        {
            hostMousePosition = position;
            // Only the left button comes from the host, so buttons 1 and 2 stay false and right or
            // middle clicks never register in this stub.
            hostMouseButtons[0] = leftButtonPressed;
        }

        internal static void HostReset()
        {
            hostKeys.Clear();
            hostAxes.Clear();
            hostTouches = new Touch[0];
            hostMousePosition = Vector3.zero;
            for (int i = 0; i < hostMouseButtons.Length; i++)
            {
                hostMouseButtons[i] = false;
            }
            keys = new HashSet<KeyCode>();
            previousKeys = new HashSet<KeyCode>();
            axes = new Dictionary<string, float>();
            frameTouches = new Touch[0];
            frameMousePosition = Vector3.zero;
            mouseButtons = new bool[3];
            previousMouseButtons = new bool[3];
            Screen.HostReset();
        }
    }
}
