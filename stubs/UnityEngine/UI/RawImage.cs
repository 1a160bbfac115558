// Stand-in for UnityEngine.UI.RawImage: a UI element showing a texture; it keeps the texture it is given.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
