// Stand-in for UnityEngine.SpriteRenderer: keeps sprite, color and flips; draws nothing.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipY { get; set; }

        internal override string DefaultMaterialName => "Sprites-Default";
    }
}
