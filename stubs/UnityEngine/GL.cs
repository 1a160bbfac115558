// Stand-in for UnityEngine.GL: Clear fills the active render texture's pixels with the colour; nothing else is drawn.
namespace UnityEngine
{
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
            if (clearColor && RenderTexture.active != null)
            {
                RenderTexture.active.FillInternal(backgroundColor);
            }
        }
    }
}
