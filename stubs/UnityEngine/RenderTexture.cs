// Stand-in for UnityEngine.RenderTexture: a size, format and pixel grid that GL.Clear fills; cameras draw nothing into it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private Color[] pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// depth and format are internal here, whereas Unity's RenderTexture exposes both publicly.
        /// </summary>
        internal int depth { get; set; }

        internal RenderTextureFormat format { get; set; }

        internal static void HostReset()
        {
            active = null;
        }

        internal Color GetPixelInternal(int x, int y)
        {
            if (pixels == null || pixels.Length != width * height)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            return pixels[y * width + x];
        }

        internal void FillInternal(Color color)
        {
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
        }
    }
}
