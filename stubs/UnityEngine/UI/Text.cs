// Stand-in for UnityEngine.UI.Text: a UI label.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
    }
}
