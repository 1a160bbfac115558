// Stand-in for UnityEngine.SpriteMask: keeps its sprite and sorting range; masks nothing.
namespace UnityEngine
{
    public class SpriteMask : Renderer
    {
        public int frontSortingOrder { get; set; }

        public int backSortingOrder { get; set; }
    }
}
