// Stand-in for UnityEngine.SceneManagement.Scene: a handle to a loaded scene and its root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data == null ? null : data.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.loaded; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return data == null ? new GameObject[0] : LiveRoots().ToArray();
        }

        private List<GameObject> LiveRoots()
        {
            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < data.roots.Count; i++)
            {
                if (!data.roots[i].destroyed)
                {
                    list.Add(data.roots[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Unlike Unity's Scene, this stub defines no == or != operators, so only Equals compares
        /// two handles by their scene.
        /// </summary>
        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).data == data;
        }

        public override int GetHashCode()
        {
            return data == null ? 0 : data.handle;
        }
    }
}
