// Stand-in for UnityEngine.GUIStyle: keeps alignment, font size and the normal state.
namespace UnityEngine
{
    public class GUIStyle
    {
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        public int fontSize { get; set; }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
}
