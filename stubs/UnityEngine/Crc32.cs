// Helper for the stand-ins: CRC-32 (IEEE) used by Animator.StringToHash and PNG chunks.
namespace UnityEngine
{
    internal static class Crc32
    {
        private static readonly uint[] table = BuildTable();

        private static uint[] BuildTable()
        {
            uint[] result = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                result[n] = c;
            }
            return result;
        }

        public static uint Compute(string text)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            return Compute(bytes, 0, bytes.Length);
        }

        public static uint Compute(byte[] data, int offset, int count)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++)
            {
                c = table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            }
            return c ^ 0xFFFFFFFFu;
        }
    }
}
