// Stand-in for UnityEngine.GUIStyleState: background and text colour of a GUI style state.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }

        public Color textColor { get; set; } = Color.black;
    }
}
