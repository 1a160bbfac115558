// Stand-in for UnityEngine.Hash128: a 128-bit hash; Compute derives it deterministically from a string.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128
    {
        private ulong u64_0;
        private ulong u64_1;

        internal Hash128(ulong u64_0, ulong u64_1)
        {
            this.u64_0 = u64_0;
            this.u64_1 = u64_1;
        }

        public static Hash128 Compute(string data)
        {
            // Hashes the UTF-8 bytes with MD5, so the values differ from Unity's Compute, which
            // uses a different 128-bit hash.
            byte[] bytes = MD5.HashData(Encoding.UTF8.GetBytes(data ?? string.Empty));
            return new Hash128(BitConverter.ToUInt64(bytes, 0), BitConverter.ToUInt64(bytes, 8));
        }

        public override string ToString()
        {
            byte[] bytes = new byte[16];
            BitConverter.GetBytes(u64_0).CopyTo(bytes, 0);
            BitConverter.GetBytes(u64_1).CopyTo(bytes, 8);
            StringBuilder sb = new StringBuilder(32);
            for (int i = 0; i < 16; i++)
            {
                sb.Append(bytes[i].ToString("x2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }
    }
}
