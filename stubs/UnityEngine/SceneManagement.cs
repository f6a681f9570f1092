// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode). A scene is built by the
// builder registered under its name (what a Unity scene file holds, written as code): the builder's objects are
// created while the scene is "loading" and only then activated (Awake/OnEnable), then sceneLoaded is raised.
// Loads happen at once; unloads at the end of the frame. Objects kept by DontDestroyOnLoad live in a scene of
// that name that is never unloaded; prefabs (Engine.NewPrefab) live in a stage that is never listed or activated.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A load asked for while a builder is running waits in a queue and runs right after the
    /// current load completes, so builders never nest. When the active scene is unloaded, the last
    /// scene still listed becomes active.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        private static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name;
        public bool loaded;
        public bool activated;
        public bool unloading;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public int handle => data?.handle ?? 0;
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.FindAll(g => !g.m_Destroyed).ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (data != null) rootGameObjects.AddRange(GetRootGameObjects());
        }

        public bool Equals(Scene other) => ReferenceEquals(data, other.data);
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly Queue<Action> queued = new Queue<Action>();
        private static SceneData active;
        private static SceneData loading;
        private static SceneData dontDestroy;
        private static SceneData untitled;
        internal static readonly SceneData PrefabStage = new SceneData { name = "Prefabs" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        // Stand-in API: the builder that creates a scene's objects when the scene named sceneName loads.
        public static void Register(string sceneName, Action build)
        {
            builders[sceneName] = build;
        }

        public static int sceneCount => scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(scenes[index]);
        public static Scene GetActiveScene() => new Scene(ActiveData);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            if (loading != null) queued.Enqueue(() => Load(sceneName, mode, op));
            else Load(sceneName, mode, op);
            return op;
        }

        private static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in scenes.ToArray()) UnloadNow(s);
            }
            SceneData scene = new SceneData { name = sceneName };
            loading = scene;
            try { builders[sceneName](); }
            catch (Exception ex) { Engine.Report(ex, "the builder of scene " + sceneName); }
            finally { loading = null; }
            scenes.Add(scene);
            scene.loaded = true;
            if (mode == LoadSceneMode.Single || active == null || !active.loaded) active = scene;
            scene.activated = true;
            foreach (GameObject root in scene.roots.ToArray()) Engine.Refresh(root);
            try { sceneLoaded?.Invoke(new Scene(scene), mode); }
            catch (Exception ex) { Engine.Report(ex); }
            op.Complete();
            while (loading == null && queued.Count > 0) queued.Dequeue()();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // This stub will unload the last loaded scene. Unity refuses, logs that unloading the
            // last loaded scene is not supported, and returns null.
            foreach (SceneData s in scenes) if (s.name == sceneName && !s.unloading) return Unload(s);
            Debug.LogError("Scene to unload is invalid");
            return null;
        }

        private static readonly List<(SceneData, AsyncOperation)> pendingUnloads = new List<(SceneData, AsyncOperation)>();
        private static AsyncOperation Unload(SceneData s)
        {
            AsyncOperation op = new AsyncOperation();
            s.unloading = true;
            pendingUnloads.Add((s, op));
            return op;
        }

        internal static void RunPendingUnloads()
        {
            while (pendingUnloads.Count > 0)
            {
                (SceneData s, AsyncOperation op) = pendingUnloads[0];
                pendingUnloads.RemoveAt(0);
                UnloadNow(s);
                op.Complete();
            }
        }

        private static void UnloadNow(SceneData s)
        {
            if (!scenes.Contains(s)) return;
            foreach (GameObject go in s.roots.ToArray()) Engine.DestroyNow(go);
            scenes.Remove(s);
            s.loaded = false;
            s.activated = false;
            if (ReferenceEquals(active, s)) active = scenes.Count > 0 ? scenes[scenes.Count - 1] : null;
            try { sceneUnloaded?.Invoke(new Scene(s)); }
            catch (Exception ex) { Engine.Report(ex); }
        }

        // ---------- engine side ----------
        private static SceneData ActiveData
        {
            get
            {
                if (active != null && active.loaded) return active;
                if (untitled == null)
                {
                    // With no loaded scene active, this stub makes an empty scene named Untitled
                    // and adds it to the list counted by sceneCount. Unity always keeps a loaded
                    // active scene, so it needs no such step.
                    untitled = new SceneData { name = "Untitled", loaded = true, activated = true };
                    scenes.Add(untitled);
                }
                return active = untitled;
            }
        }

        // Where new root objects go: the scene being built, else the active scene.
        internal static SceneData TargetScene => loading ?? ActiveData;

        internal static SceneData DontDestroyScene
        {
            get { return dontDestroy ?? (dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true, activated = true }); }
        }

        // Loaded scenes in load order, then DontDestroyOnLoad.
        internal static IEnumerable<SceneData> AllScenes()
        {
            foreach (SceneData s in scenes.ToArray()) yield return s;
            if (dontDestroy != null) yield return dontDestroy;
        }

        internal static void ResetAll()
        {
            builders.Clear();
            scenes.Clear();
            queued.Clear();
            pendingUnloads.Clear();
            active = null;
            loading = null;
            dontDestroy = null;
            untitled = null;
            PrefabStage.roots.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
