// Stand-in for UnityEngine.GUIContent: text and image for a GUI element.
namespace UnityEngine
{
    public class GUIContent
    {
        public static GUIContent none = new GUIContent(string.Empty);

        internal GUIContent()
        {
            text = string.Empty;
        }

        internal GUIContent(string text)
        {
            this.text = text;
        }

        internal string text { get; set; }
    }
}
