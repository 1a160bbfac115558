// Stand-in for UnityEngine.GameObject: components, activation with OnEnable/OnDisable, tags, layers, search and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        private static bool allDirty;
        private static int deferDepth;
        private static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal string tagValue = "Untagged";
        internal SceneData sceneData;
        private Transform transformRef;
        private string goName;

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, HasRectTransform(components))
        {
            if (components == null)
            {
                return;
            }
            for (int i = 0; i < components.Length; i++)
            {
                Type t = components[i];
                if (t == null || t == typeof(Transform) || t == typeof(RectTransform))
                {
                    continue;
                }
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool rect)
        {
            goName = name ?? "";
            transformRef = rect ? new RectTransform() : new Transform();
            transformRef.gameObjectRef = this;
            components.Add(transformRef);
            all.Add(this);
            sceneData = SceneManager.SceneForNewObject();
            sceneData.roots.Add(this);
        }

        private static bool HasRectTransform(Type[] types)
        {
            if (types == null)
            {
                return false;
            }
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i] == typeof(RectTransform))
                {
                    return true;
                }
            }
            return false;
        }

        internal override string GetObjectName()
        {
            return goName;
        }

        internal override void SetObjectName(string value)
        {
            goName = value ?? "";
        }

        internal static IEnumerable<GameObject> AllLive
        {
            get
            {
                GameObject[] snapshot = LiveSnapshot();
                for (int i = 0; i < snapshot.Length; i++)
                {
                    if (!snapshot[i].destroyed)
                    {
                        yield return snapshot[i];
                    }
                }
            }
        }

        internal static GameObject[] LiveSnapshot()
        {
            if (allDirty)
            {
                all.RemoveAll(g => g.destroyed);
                allDirty = false;
            }
            return all.ToArray();
        }

        // ---- basic properties ----

        public Transform transform
        {
            get { return transformRef; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored in this stub, unlike Unity, which logs an error for layers outside 0
        /// to 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return tagValue; }
            // Any tag string is accepted in this stub, unlike Unity, which throws when the tag is
            // not defined in the tag list.
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag)
        {
            // A plain string comparison in this stub, while Unity logs an error when the tag is
            // not defined.
            return tagValue == tag;
        }

        public Scene scene
        {
            get { return new Scene(transformRef.root.gameObject.sceneData); }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                Transform t = transformRef;
                while ((object)t != null)
                {
                    if (!t.gameObjectRef.activeSelfFlag)
                    {
                        return false;
                    }
                    t = t.parentRef;
                }
                return true;
            }
        }

        // ---- activation ----

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfFlag == value)
            {
                return;
            }
            Transform parent = transformRef.parentRef;
            bool parentActive = (object)parent == null || parent.gameObjectRef.activeInHierarchy;
            if (!parentActive)
            {
                activeSelfFlag = value;
                return;
            }
            if (value)
            {
                activeSelfFlag = true;
                RunActivation();
            }
            else
            {
                List<GameObject> wasActive = CollectActiveSubtree();
                activeSelfFlag = false;
                RunDeactivation(wasActive);
            }
        }

        internal List<GameObject> CollectActiveSubtree()
        {
            List<GameObject> list = new List<GameObject>();
            if (activeInHierarchy)
            {
                CollectActive(transformRef, list);
            }
            return list;
        }

        private static void CollectActive(Transform t, List<GameObject> list)
        {
            GameObject go = t.gameObjectRef;
            if (go.destroyed || !go.activeSelfFlag)
            {
                return;
            }
            list.Add(go);
            for (int i = 0; i < t.children.Count; i++)
            {
                CollectActive(t.children[i], list);
            }
        }

        internal void RunActivation()
        {
            List<GameObject> list = CollectActiveSubtree();
            for (int i = 0; i < list.Count; i++)
            {
                GameObject go = list[i];
                Component[] snapshot = go.components.ToArray();
                for (int j = 0; j < snapshot.Length; j++)
                {
                    MonoBehaviour mb = snapshot[j] as MonoBehaviour;
                    if ((object)mb != null && !mb.pendingActivation)
                    {
                        mb.ActivateIfNeeded();
                    }
                }
            }
        }

        internal static void RunDeactivation(List<GameObject> wasActive)
        {
            for (int i = 0; i < wasActive.Count; i++)
            {
                GameObject go = wasActive[i];
                if (go.destroyed || go.activeInHierarchy)
                {
                    continue;
                }
                Component[] snapshot = go.components.ToArray();
                for (int j = 0; j < snapshot.Length; j++)
                {
                    MonoBehaviour mb = snapshot[j] as MonoBehaviour;
                    if ((object)mb != null && !mb.destroyed)
                    {
                        mb.StopAllCoroutines();
                        mb.DeactivateIfNeeded();
                    }
                }
            }
        }

        internal static void BeginDeferredActivation()
        {
            deferDepth++;
        }

        internal static void EndDeferredActivation()
        {
            deferDepth--;
            if (deferDepth > 0)
            {
                return;
            }
            deferDepth = 0;
            List<MonoBehaviour> list = new List<MonoBehaviour>(deferred);
            deferred.Clear();
            RunCreatedActivation(list);
        }

        internal static void ActivateCreated(List<MonoBehaviour> created)
        {
            if (deferDepth > 0)
            {
                deferred.AddRange(created);
                return;
            }
            RunCreatedActivation(created);
        }

        private static void RunCreatedActivation(List<MonoBehaviour> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].pendingActivation = false;
            }
            for (int i = 0; i < list.Count; i++)
            {
                MonoBehaviour mb = list[i];
                if (!mb.destroyed)
                {
                    mb.ActivateIfNeeded();
                }
            }
        }

        internal static void ResetAll()
        {
            all.Clear();
            allDirty = false;
            deferDepth = 0;
            deferred.Clear();
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // A destroyed object gives null in this stub, unlike Unity, which throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (destroyed || componentType == null)
            {
                return null;
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.Name);
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                if (!(transformRef is RectTransform))
                {
                    ReplaceTransformWithRect();
                }
                return transformRef;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                AddRequired(req.m_Type0);
                AddRequired(req.m_Type1);
                AddRequired(req.m_Type2);
            }
            Component c = AddComponentRaw(componentType);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                mb.pendingActivation = true;
                ActivateCreated(new List<MonoBehaviour> { mb });
            }
            return c;
        }

        private void AddRequired(Type t)
        {
            if (t == null || GetComponent(t) != null)
            {
                return;
            }
            AddComponent(t);
        }

        internal Component AddComponentRaw(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            InitializeSerializedFields(c);
            c.gameObjectRef = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                MonoBehaviour.Register(mb);
            }
            return c;
        }

        private void ReplaceTransformWithRect()
        {
            Transform old = transformRef;
            RectTransform rt = new RectTransform();
            rt.gameObjectRef = this;
            rt.parentRef = old.parentRef;
            rt.CopyLocalStateFrom(old);
            if ((object)old.parentRef != null)
            {
                int index = old.parentRef.children.IndexOf(old);
                old.parentRef.children[index] = rt;
            }
            for (int i = 0; i < old.children.Count; i++)
            {
                old.children[i].parentRef = rt;
                rt.children.Add(old.children[i]);
            }
            old.children.Clear();
            old.destroyed = true;
            components[components.IndexOf(old)] = rt;
            transformRef = rt;
        }

        internal void RemoveComponent(Component c)
        {
            components.Remove(c);
        }

        public T GetComponent<T>()
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (!c.destroyed && c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            AddMatching(this, list);
            return list.ToArray();
        }

        private static void AddMatching<T>(GameObject go, List<T> list)
        {
            for (int i = 0; i < go.components.Count; i++)
            {
                Component c = go.components[i];
                if (!c.destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<GameObject> order = new List<GameObject>();
            CollectSubtree(transformRef, includeInactive, order);
            for (int i = 0; i < order.Count; i++)
            {
                T found = order[i].GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<GameObject> order = new List<GameObject>();
            CollectSubtree(transformRef, includeInactive, order);
            List<T> list = new List<T>();
            for (int i = 0; i < order.Count; i++)
            {
                AddMatching(order[i], list);
            }
            return list.ToArray();
        }

        private static void CollectSubtree(Transform t, bool includeInactive, List<GameObject> order)
        {
            GameObject go = t.gameObjectRef;
            if (go.destroyed)
            {
                return;
            }
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            order.Add(go);
            for (int i = 0; i < t.children.Count; i++)
            {
                CollectSubtree(t.children[i], includeInactive, order);
            }
        }

        internal T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transformRef; (object)t != null; t = t.parentRef)
            {
                GameObject go = t.gameObjectRef;
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                T found = go.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (destroyed || !activeInHierarchy)
            {
                return;
            }
            bool received = false;
            Component[] snapshot = components.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                MonoBehaviour mb = snapshot[i] as MonoBehaviour;
                if ((object)mb == null || mb.destroyed)
                {
                    continue;
                }
                if (mb.ReceiveMessage(methodName, value))
                {
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal void SendMessageToBehaviours(string method, object arg)
        {
            if (destroyed)
            {
                return;
            }
            Component[] snapshot = components.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                MonoBehaviour mb = snapshot[i] as MonoBehaviour;
                if ((object)mb == null || mb.destroyed || !mb.enabledFlag || !mb.awoken)
                {
                    continue;
                }
                mb.ReceiveMessage(method, arg);
            }
        }

        // ---- search ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('/') >= 0)
            {
                bool mustBeRoot = name[0] == '/';
                string path = mustBeRoot ? name.Substring(1) : name;
                int slash = path.IndexOf('/');
                string first = slash >= 0 ? path.Substring(0, slash) : path;
                string rest = slash >= 0 ? path.Substring(slash + 1) : "";
                foreach (GameObject go in AllLive)
                {
                    if (go.name != first || (mustBeRoot && (object)go.transformRef.parentRef != null))
                    {
                        continue;
                    }
                    Transform found = rest.Length == 0 ? go.transformRef : go.transformRef.Find(rest);
                    if ((object)found != null && found.gameObjectRef.activeInHierarchy)
                    {
                        return found.gameObjectRef;
                    }
                }
                return null;
            }
            foreach (GameObject go in AllLive)
            {
                if (go.goName == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, unlike Unity, which throws when the
        /// tag is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in AllLive)
            {
                if (go.tagValue == tag && go.activeInHierarchy)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }

        // ---- destruction ----

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(transformRef, true, subtree);
            for (int i = 0; i < subtree.Count; i++)
            {
                Component[] snapshot = subtree[i].components.ToArray();
                for (int j = 0; j < snapshot.Length; j++)
                {
                    MonoBehaviour mb = snapshot[j] as MonoBehaviour;
                    if ((object)mb != null && !mb.destroyed)
                    {
                        mb.DeactivateIfNeeded();
                    }
                }
            }
            for (int i = 0; i < subtree.Count; i++)
            {
                Component[] snapshot = subtree[i].components.ToArray();
                for (int j = 0; j < snapshot.Length; j++)
                {
                    MonoBehaviour mb = snapshot[j] as MonoBehaviour;
                    if ((object)mb != null && !mb.destroyed)
                    {
                        mb.SendDestroyMessage();
                    }
                }
            }
            if (destroyed)
            {
                return;
            }
            transformRef.DetachRaw();
            for (int i = 0; i < subtree.Count; i++)
            {
                subtree[i].MarkDestroyed();
            }
        }

        private void MarkDestroyed()
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null)
                {
                    mb.Unregister();
                }
                c.destroyed = true;
            }
            destroyed = true;
            allDirty = true;
        }

        internal void MarkDestroyedSilently()
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(transformRef, true, subtree);
            for (int i = 0; i < subtree.Count; i++)
            {
                subtree[i].MarkDestroyed();
            }
        }
    }
}
