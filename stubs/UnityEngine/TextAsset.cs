// Stand-in for UnityEngine.TextAsset: a text or binary file's contents with its name.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] content;

        /// <summary>
        /// These constructors are internal here, while Unity's TextAsset() and TextAsset(string)
        /// are public.
        /// </summary>
        internal TextAsset() : this(string.Empty)
        {
        }

        internal TextAsset(string text)
        {
            content = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(string assetName, byte[] bytes)
        {
            name = assetName;
            content = bytes ?? new byte[0];
        }

        public string text
        {
            get
            {
                int start = content.Length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(content, start, content.Length - start);
            }
        }

        public byte[] bytes
        {
            get { return (byte[])content.Clone(); }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
