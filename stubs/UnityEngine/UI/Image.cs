// Stand-in for UnityEngine.UI.Image: a UI element showing a sprite; it keeps the sprite it is given.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
