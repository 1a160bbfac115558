// Stand-in for UnityEngine.ImageConversion: EncodeToPNG writes the texture's pixels as a real PNG file image.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool alpha = tex.format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            int width = tex.width;
            int height = tex.height;
            // The pixels are read without any read/write check, whereas Unity requires the texture
            // to be readable before EncodeToPNG will encode it.
            Color[] pixels = tex.PixelsInternal;

            byte[] raw = new byte[height * (1 + width * channels)];
            int at = 0;
            // PNG rows go top to bottom; the texture's row 0 is the bottom one.
            for (int row = height - 1; row >= 0; row--)
            {
                raw[at++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[row * width + x];
                    raw[at++] = ToByte(c.r);
                    raw[at++] = ToByte(c.g);
                    raw[at++] = ToByte(c.b);
                    if (alpha)
                    {
                        raw[at++] = ToByte(c.a);
                    }
                }
            }

            byte[] compressed;
            using (MemoryStream packed = new MemoryStream())
            {
                using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
                {
                    zlib.Write(raw, 0, raw.Length);
                }
                compressed = packed.ToArray();
            }

            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                byte[] header = new byte[13];
                WriteInt(header, 0, width);
                WriteInt(header, 4, height);
                header[8] = 8;
                header[9] = (byte)(alpha ? 6 : 2);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static byte ToByte(float value)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255f);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[12 + data.Length];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            System.Array.Copy(data, 0, chunk, 8, data.Length);
            WriteInt(chunk, 8 + data.Length, (int)Crc32.Compute(chunk, 4, 4 + data.Length));
            stream.Write(chunk, 0, chunk.Length);
        }
    }
}
