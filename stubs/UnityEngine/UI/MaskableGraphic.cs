// Stand-in for UnityEngine.UI.MaskableGraphic: a Graphic that a mask could clip (nothing is clipped here).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
