// Stand-in for UnityEngine.Texture2D: a CPU-side pixel grid (row 0 at the bottom, like the engine); nothing is uploaded.
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color[] pixels;

        internal Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = Math.Max(1, width);
            base.height = Math.Max(1, height);
            format = textureFormat;
            pixels = new Color[base.width * base.height];
        }

        internal TextureFormat format { get; private set; }

        public override int width
        {
            get { return base.width; }
            set { throw new InvalidOperationException("Texture2D width can't be set; make a new texture."); }
        }

        public override int height
        {
            get { return base.height; }
            set { throw new InvalidOperationException("Texture2D height can't be set; make a new texture."); }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        // Copies the given area of RenderTexture.active into this texture at (destX, destY). With no active render texture
        // (the screen) there is nothing to read and the texture is left as it is.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null)
            {
                return;
            }
            int x0 = (int)source.x;
            int y0 = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x;
                    int sy = y0 + y;
                    if (sx >= 0 && sy >= 0 && sx < from.width && sy < from.height)
                    {
                        SetPixel(destX + x, destY + y, from.GetPixelInternal(sx, sy));
                    }
                }
            }
        }

        internal Color[] PixelsInternal => pixels;
    }
}
