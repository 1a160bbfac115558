// Stand-in for UnityEngine.GUIContent: text and image for a GUI element.
namespace UnityEngine
{
    public class GUIContent
    {
        public static GUIContent none = new GUIContent(string.Empty);

        public GUIContent()
        {
            text = string.Empty;
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }
}
