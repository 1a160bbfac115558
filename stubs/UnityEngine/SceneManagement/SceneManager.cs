// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes by name, built by the delegates the host registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal const string InitialSceneName = "Main";

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> registrationOrder = new List<string>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<PendingOperation> pendingLoads = new List<PendingOperation>();
        private static readonly List<PendingOperation> pendingAsync = new List<PendingOperation>();
        private static SceneData active;
        private static SceneData building;
        private static SceneData dontDestroyScene;
        private static long frameSerial;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        private sealed class PendingOperation
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
            public SceneData unloadTarget;
            public long serial;
        }

        static SceneManager()
        {
            CreateInitialScene();
        }

        private static void CreateInitialScene()
        {
            SceneData initial = new SceneData(InitialSceneName, -1);
            initial.loaded = true;
            loaded.Add(initial);
            active = initial;
        }

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= loaded.Count)
            {
                throw new ArgumentException("Index out of range");
            }
            return new Scene(loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            for (int i = 0; i < loaded.Count; i++)
            {
                if (loaded[i].name == name)
                {
                    return new Scene(loaded[i]);
                }
            }
            return default(Scene);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null)
            {
                throw new ArgumentException("Gameobject is null");
            }
            if (scene.data == null || !scene.data.loaded)
            {
                throw new ArgumentException("Scene is invalid or not loaded");
            }
            if ((object)go.transform.parentRef != null)
            {
                throw new ArgumentException("Gameobject is not a root in a scene");
            }
            MoveRoot(go, scene.data);
        }

        private static void MoveRoot(GameObject go, SceneData target)
        {
            if (go.sceneData == target)
            {
                return;
            }
            if (go.sceneData != null)
            {
                go.sceneData.roots.Remove(go);
            }
            target.roots.Add(go);
            go.sceneData = target;
        }

        // ---- loading ----

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            PendingOperation pending = new PendingOperation();
            pending.name = sceneName;
            pending.mode = mode;
            pendingLoads.Add(pending);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            PendingOperation pending = new PendingOperation();
            pending.name = sceneName;
            pending.mode = mode;
            pending.operation = new AsyncOperation();
            pending.serial = frameSerial;
            pendingAsync.Add(pending);
            return pending.operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData target = null;
            for (int i = 0; i < loaded.Count; i++)
            {
                if (loaded[i].name == sceneName && !IsPendingUnload(loaded[i]))
                {
                    target = loaded[i];
                    break;
                }
            }
            return QueueUnload(target);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return QueueUnload(scene.data != null && scene.data.loaded && !IsPendingUnload(scene.data) ? scene.data : null);
        }

        private static bool IsPendingUnload(SceneData data)
        {
            for (int i = 0; i < pendingAsync.Count; i++)
            {
                if (pendingAsync[i].unloadTarget == data)
                {
                    return true;
                }
            }
            return false;
        }

        private static AsyncOperation QueueUnload(SceneData target)
        {
            if (target == null || !loaded.Contains(target))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            int remaining = 0;
            for (int i = 0; i < loaded.Count; i++)
            {
                if (!IsPendingUnload(loaded[i]))
                {
                    remaining++;
                }
            }
            if (remaining <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + target.name + " is not supported.");
                return null;
            }
            PendingOperation pending = new PendingOperation();
            pending.name = target.name;
            pending.unloadTarget = target;
            pending.operation = new AsyncOperation();
            pending.serial = frameSerial;
            pendingAsync.Add(pending);
            return pending.operation;
        }

        // ---- host side (called by EngineHost) ----

        internal static SceneData SceneForNewObject()
        {
            return building ?? active;
        }

        internal static void Register(string sceneName, Action build)
        {
            if (!builders.ContainsKey(sceneName))
            {
                registrationOrder.Add(sceneName);
            }
            builders[sceneName] = build;
        }

        internal static void BeginFrame()
        {
            frameSerial++;
        }

        internal static void ProcessPendingLoads()
        {
            while (pendingLoads.Count > 0)
            {
                PendingOperation pending = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadNow(pending.name, pending.mode);
            }
        }

        internal static void ProcessAsync()
        {
            if (pendingAsync.Count == 0)
            {
                return;
            }
            PendingOperation[] snapshot = pendingAsync.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                PendingOperation pending = snapshot[i];
                if (pending.serial >= frameSerial)
                {
                    continue;
                }
                if (pending.unloadTarget != null)
                {
                    pendingAsync.Remove(pending);
                    Unload(pending.unloadTarget);
                    pending.operation.Complete();
                    continue;
                }
                pending.operation.progressValue = 0.9f;
                if (!pending.operation.allowSceneActivation)
                {
                    continue;
                }
                pendingAsync.Remove(pending);
                LoadNow(pending.name, pending.mode);
                pending.operation.Complete();
            }
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                List<SceneData> old = new List<SceneData>(loaded);
                for (int i = 0; i < old.Count; i++)
                {
                    DestroySceneObjects(old[i]);
                }
                loaded.Clear();
                for (int i = 0; i < old.Count; i++)
                {
                    old[i].loaded = false;
                }
                for (int i = 0; i < old.Count; i++)
                {
                    RaiseUnloaded(old[i]);
                }
            }

            SceneData data = new SceneData(sceneName, registrationOrder.IndexOf(sceneName));
            data.loaded = true;
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || active == null || !active.loaded)
            {
                SetActiveInternal(data);
            }

            Action build;
            // An unregistered name still loads an empty scene here, with a warning. Unity logs an
            // error for a scene that is not in the build and loads nothing.
            if (!builders.TryGetValue(sceneName ?? "", out build))
            {
                build = null;
                Debug.LogWarning("Scene '" + sceneName + "' is not registered with the host; it loads empty.");
            }
            SceneData previous = building;
            building = data;
            GameObject.BeginDeferredActivation();
            try
            {
                if (build != null)
                {
                    build();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = previous;
                GameObject.EndDeferredActivation();
            }
            RaiseLoaded(data, mode);
        }

        private static void Unload(SceneData data)
        {
            if (!loaded.Contains(data))
            {
                return;
            }
            DestroySceneObjects(data);
            data.loaded = false;
            loaded.Remove(data);
            if (active == data)
            {
                if (loaded.Count == 0)
                {
                    CreateInitialScene();
                }
                SetActiveInternal(loaded[0]);
            }
            RaiseUnloaded(data);
        }

        private static void DestroySceneObjects(SceneData data)
        {
            GameObject[] roots = data.roots.ToArray();
            for (int i = 0; i < roots.Length; i++)
            {
                if (!roots[i].destroyed && roots[i].sceneData == data)
                {
                    roots[i].DestroyNow();
                }
            }
        }

        /// <summary>
        /// There is no public SetActiveScene in this stub, unlike Unity's
        /// SceneManager.SetActiveScene. The active scene changes only through Single loads and
        /// unloads.
        /// </summary>
        private static void SetActiveInternal(SceneData data)
        {
            active = data;
        }

        private static void RaiseLoaded(SceneData data, LoadSceneMode mode)
        {
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler == null)
            {
                return;
            }
            foreach (Action<Scene, LoadSceneMode> single in handler.GetInvocationList())
            {
                try
                {
                    single(new Scene(data), mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void RaiseUnloaded(SceneData data)
        {
            UnityAction<Scene> handler = sceneUnloaded;
            if (handler == null)
            {
                return;
            }
            foreach (UnityAction<Scene> single in handler.GetInvocationList())
            {
                try
                {
                    single(new Scene(data));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (dontDestroyScene == null)
            {
                dontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
                dontDestroyScene.loaded = true;
            }
            MoveRoot(go, dontDestroyScene);
        }

        internal static void ResetAll()
        {
            builders.Clear();
            registrationOrder.Clear();
            loaded.Clear();
            pendingLoads.Clear();
            pendingAsync.Clear();
            building = null;
            dontDestroyScene = null;
            active = null;
            frameSerial = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
            CreateInitialScene();
        }
    }
}
