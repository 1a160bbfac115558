// Stand-in for UnityEngine.MeshRenderer: a plain renderer.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
