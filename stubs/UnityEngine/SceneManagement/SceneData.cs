// Stand-in detail for the engine's scene record: the name, load state and root objects behind a Scene handle.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        private static int nextHandle;

        internal readonly string name;
        internal readonly int handle;
        internal readonly int buildIndex;
        internal bool loaded;
        internal readonly List<GameObject> roots = new List<GameObject>();

        internal SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
            handle = ++nextHandle;
        }
    }
}
