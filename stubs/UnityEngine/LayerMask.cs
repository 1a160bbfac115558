// Stand-in for UnityEngine.LayerMask: layer names and bit masks; each new layer name takes the next free user layer from 8.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] names = CreateNames();

        private static string[] CreateNames()
        {
            string[] n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            return n;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer > 31)
            {
                return string.Empty;
            }
            lock (names)
            {
                return names[layer] ?? string.Empty;
            }
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (names)
            {
                for (int i = 0; i < 32; i++)
                {
                    if (names[i] == layerName)
                    {
                        return i;
                    }
                }
                // Unity's NameToLayer returns -1 for a name that is not set up in the project.
                // Here an unknown name instead takes the first free layer from 8 and keeps it, so
                // GetMask drops a name only once all 24 user layers are taken.
                for (int i = 8; i < 32; i++)
                {
                    if (names[i] == null)
                    {
                        names[i] = layerName;
                        return i;
                    }
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
