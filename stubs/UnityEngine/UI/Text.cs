// Stand-in for UnityEngine.UI.Text: a UI label; it keeps the string it is given.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string value = "";

        public virtual string text
        {
            get { return value; }
            set { this.value = value ?? ""; }
        }
    }
}
