// Stand-in for UnityEngine.RenderTextureFormat: render texture pixel formats.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }
}
