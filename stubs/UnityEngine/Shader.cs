// Stand-in for UnityEngine.Shader: a named shader, plus global shader values that are kept and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, Color> globalColors = new Dictionary<string, Color>();

        private Shader()
        {
        }

        /// <summary>
        /// The stub only stores the colour for GetGlobalColor to read back; in Unity the value also
        /// reaches the shaders that use that property.
        /// </summary>
        public static void SetGlobalColor(string name, Color value)
        {
            globalColors[name] = value;
        }

        public static Color GetGlobalColor(string name)
        {
            Color value;
            return globalColors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        internal static void HostReset()
        {
            shaders.Clear();
            globalColors.Clear();
        }
    }
}
