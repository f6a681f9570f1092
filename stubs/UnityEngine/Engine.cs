// Stand-in for the Unity engine's own player loop and object life cycle (no Unity counterpart as a class):
// Engine is the API the start and the tests drive. Frames run at a fixed step of 1/30 s: timers, Start, Update,
// coroutines, LateUpdate, end-of-frame destroys. Magic methods (Awake, OnEnable, Start, Update, ...) are found
// by reflection, private or not, and cached per type. Exceptions thrown by game callbacks are logged (as Unity
// does) and collected for the player loop to print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1f / 30f;

        private static readonly List<Behaviour> live = new List<Behaviour>();
        private static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<Exception> errors = new List<Exception>();
        internal static bool quitRequested;   // by Application.Quit() or Engine.Quit()
        private static bool quitDone;         // OnApplicationQuit sent and prefs written
        private static bool inFrame;

        // Application.version; tests may set it.
        public static string Version { get; set; } = DefaultVersion;
        internal const string DefaultVersion = "1.0.0";

        // Exceptions thrown by game code in callbacks since the last Reset (the player loop prints them).
        public static IReadOnlyList<Exception> Errors => errors;

        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name, true);
            AttachTransform(go, new Transform_());
            go.m_Scene = SceneManager.PrefabStage;
            SceneManager.PrefabStage.roots.Add(go);
            return go;
        }

        // ---------- frames ----------
        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("Engine.Frame() called inside a frame");
            inFrame = true;
            try
            {
                Time.BeginFrame(Step);
                Input.BeginFrame();
                Invoker.Run();
                RunNextFrameActions();
                Behaviour[] snapshot = live.ToArray();
                foreach (Behaviour b in snapshot) StartIfNeeded(b);
                foreach (Behaviour b in snapshot)
                {
                    if (!b.m_Live) continue;
                    if (!StartIfNeeded(b) || !b.m_Live) continue;
                    Magic m = b.m_Magic;
                    if (m.Update != null) Call(b, m.Update);
                }
                Coroutines.Run(false);
                foreach (Behaviour b in live.ToArray())
                {
                    if (!b.m_Live || !b.m_Started) continue;
                    Magic m = b.m_Magic;
                    if (m.LateUpdate != null) Call(b, m.LateUpdate);
                }
                Coroutines.Run(true);
                RunDestroys();
                SceneManager.RunPendingUnloads();
                live.RemoveAll(b => { if (b.m_Live) return false; b.m_Listed = false; return true; });
                Input.EndFrame();
            }
            finally { inFrame = false; }
        }

        // Runs an action at the start of the next frame (the stand-ins' answers that come later, as a real service's would).
        public static void NextFrame(Action action)
        {
            nextFrameActions.Add(action);
        }

        private static readonly List<Action> nextFrameActions = new List<Action>();

        private static void RunNextFrameActions()
        {
            Action[] now = nextFrameActions.ToArray();
            nextFrameActions.Clear();
            foreach (Action action in now)
            {
                try { action(); }
                catch (Exception ex) { Report(ex, "next frame"); }
            }
        }

        // Runs frames for that many seconds of engine time (unscaled).
        public static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Step - 1e-4);
            for (int i = 0; i < frames && !quitRequested; i++) Frame();
        }

        private static bool StartIfNeeded(Behaviour b)
        {
            if (b.m_Started) return true;
            if (!b.m_Live) return false;
            b.m_Started = true;
            Magic m = Magic.Of(b.GetType());
            if (m.Start != null) Call(b, m.Start);
            return true;
        }

        // ---------- application events ----------
        public static void Pause()
        {
            Broadcast(m => m.OnApplicationPause, true);
            Broadcast(m => m.OnApplicationFocus, false);
            PlayerPrefs.Save();
        }

        public static void Resume()
        {
            Broadcast(m => m.OnApplicationFocus, true);
            Broadcast(m => m.OnApplicationPause, false);
        }

        public static void Quit()
        {
            quitRequested = true;
            if (quitDone) return;
            quitDone = true;
            Broadcast(m => m.OnApplicationQuit, null);
            PlayerPrefs.Save();
        }

        // True once Quit() has run (the player loop then stops); QuitRequested once the game called Application.Quit().
        public static bool HasQuit => quitDone;
        public static bool QuitRequested => quitRequested;

        private static void Broadcast(Func<Magic, MethodInfo> pick, object arg)
        {
            foreach (Behaviour b in live.ToArray())
            {
                if (!b.m_Live) continue;
                MethodInfo mi = pick(Magic.Of(b.GetType()));
                if (mi != null) Call(b, mi, arg == null ? null : new[] { arg });
            }
        }

        // ---------- reset ----------
        public static void Reset()
        {
            foreach (SceneData s in SceneManager.AllScenes())
                foreach (GameObject go in s.roots.ToArray()) DestroyNow(go);
            foreach (GameObject go in SceneManager.PrefabStage.roots.ToArray()) DestroyNow(go);
            SceneManager.ResetAll();
            live.Clear();
            pendingDestroys.Clear();
            Coroutines.Clear();
            Invoker.Clear();
            nextFrameActions.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DropCache();
            Random.Reset();
            errors.Clear();
            quitRequested = false;
            quitDone = false;
            Version = DefaultVersion;
            Application.ResetState();
            PlayerLoop.ShowHeader.Clear();
        }

        // ---------- callbacks ----------
        internal static void Call(object target, MethodInfo mi, object[] args = null)
        {
            try
            {
                object r = mi.Invoke(target, args);
                // Any callback that returns an IEnumerator is started as a coroutine when its
                // target is a MonoBehaviour; Unity does this for Start but not for Awake, OnEnable
                // or Update.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex, target.GetType().Name + "." + mi.Name); }
        }

        // Logs an exception thrown by game code (where: the callback it came from) and keeps it for the player loop.
        public static void Report(Exception ex, string where = null)
        {
            errors.Add(ex);
            PlayerLoop.NoteError(ex, where);
            Debug.LogException(ex);
        }

        // ---------- objects ----------
        internal static void CreateGameObject(GameObject go)
        {
            AttachTransform(go, new Transform_());
            SceneData s = SceneManager.TargetScene;
            go.m_Scene = s;
            s.roots.Add(go);
        }

        internal static void AttachTransform(GameObject go, Transform t)
        {
            t.m_GameObject = go;
            go.m_Transform = t;
            go.m_Components.Insert(0, t);
        }

        // AddComponent<RectTransform>: the Transform is replaced, keeping its place, values and children.
        internal static void UpgradeToRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rt = new RectTransform();
            rt.CopyFrom(old);
            rt.m_GameObject = go;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            old.m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
        }

        internal static SceneData SceneOf(GameObject go)
        {
            Transform t = go.m_Transform;
            if (t == null) return go.m_Scene;
            while (t.m_Parent != null) t = t.m_Parent;
            return t.gameObject.m_Scene;
        }

        // activeSelf of the object and all its parents.
        internal static bool ActiveChain(GameObject go)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
                if (!t.gameObject.m_ActiveSelf) return false;
            return true;
        }

        // Active up the chain and in a scene that has finished loading (never for prefabs).
        internal static bool ActiveInHierarchy(GameObject go)
        {
            if (go.m_Destroyed || go.m_Transform == null) return false;
            Transform t = go.m_Transform;
            while (true)
            {
                if (!t.gameObject.m_ActiveSelf) return false;
                if (t.m_Parent == null) break;
                t = t.m_Parent;
            }
            SceneData s = t.gameObject.m_Scene;
            return s != null && s.activated;
        }

        internal static void Reparent(Transform t, Transform p)
        {
            GameObject go = t.gameObject;
            bool before = go.activeInHierarchy;
            SceneData oldScene = SceneOf(go);
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else if (go.m_Scene != null) go.m_Scene.roots.Remove(go);
            t.m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(t);
                go.m_Scene = null;
            }
            else
            {
                SceneData s = oldScene ?? SceneManager.TargetScene;
                go.m_Scene = s;
                s.roots.Add(go);
            }
            if (before != go.activeInHierarchy) Refresh(go);
        }

        internal static void MoveRoot(GameObject go, SceneData target)
        {
            if (go.m_Transform.m_Parent != null || ReferenceEquals(go.m_Scene, target)) return;
            bool before = go.activeInHierarchy;
            go.m_Scene?.roots.Remove(go);
            go.m_Scene = target;
            target.roots.Add(go);
            if (before != go.activeInHierarchy) Refresh(go);
        }

        // Brings every behaviour in the subtree in line with its object's active state (Awake, OnEnable, OnDisable).
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && !b.m_Destroyed) UpdateBehaviour(b, go.activeInHierarchy);
                if (go.m_Destroyed) return;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                Refresh(child.gameObject);
        }

        internal static void UpdateBehaviour(Behaviour b, bool objectActive)
        {
            if (b.m_Destroyed) return;
            Magic m = b.m_Magic ?? (b.m_Magic = Magic.Of(b.GetType()));
            if (objectActive)
            {
                if (!b.m_Awoken)
                {
                    b.m_Awoken = true;
                    if (m.Awake != null) Call(b, m.Awake);
                    if (b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
                }
                if (b.enabled && !b.m_Live)
                {
                    b.m_Live = true;
                    if (!b.m_Listed && m.InLoop) { b.m_Listed = true; live.Add(b); }
                    if (m.OnEnable != null) Call(b, m.OnEnable);
                }
                else if (!b.enabled && b.m_Live)
                {
                    b.m_Live = false;
                    if (m.OnDisable != null) Call(b, m.OnDisable);
                }
            }
            else
            {
                if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                if (!b.m_Live) return;
                b.m_Live = false;
                if (m.OnDisable != null) Call(b, m.OnDisable);
            }
        }

        internal static void AwakeAsset(ScriptableObject so)
        {
            Magic m = Magic.Of(so.GetType());
            if (m.Awake != null) Call(so, m.Awake);
            if (m.OnEnable != null) Call(so, m.OnEnable);
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add((obj, Time.timeAsDouble + Math.Max(0f, t)));
        }

        private static void RunDestroys()
        {
            double now = Time.timeAsDouble + 1e-6;
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                (Object obj, double due) = pendingDestroys[i];
                if (due > now) continue;
                pendingDestroys.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c, true);
            else
            {
                if (obj is ScriptableObject so)
                {
                    Magic m = Magic.Of(so.GetType());
                    if (m.OnDisable != null) Call(so, m.OnDisable);
                    if (m.OnDestroy != null) Call(so, m.OnDestroy);
                }
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroying) return;
            go.m_Destroying = true;
            DisableTree(go);
            DestroyTree(go);
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else go.m_Scene?.roots.Remove(go);
        }

        private static void DisableTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b && b.m_Live) UpdateBehaviour(b, false);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DisableTree(child.gameObject);
        }

        private static void DestroyTree(GameObject go)
        {
            go.m_Destroying = true;
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, false);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            go.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c, bool detach)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b)
            {
                if (b.m_Live) UpdateBehaviour(b, false);
                if (b is MonoBehaviour mb) { Coroutines.StopAll(mb); Invoker.Cancel(mb); }
                if (b.m_Awoken)
                {
                    Magic m = Magic.Of(b.GetType());
                    if (m.OnDestroy != null) Call(b, m.OnDestroy);
                }
            }
            c.m_Destroyed = true;
            if (detach) c.m_GameObject.m_Components.Remove(c);
        }

        // ---------- look-ups ----------
        // Every object of the loaded scenes (and DontDestroyOnLoad) in hierarchy order; inactive ones on request.
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            foreach (SceneData s in SceneManager.AllScenes())
            {
                if (!s.activated) continue;
                foreach (GameObject root in s.roots.ToArray())
                    foreach (GameObject go in Walk(root, includeInactive)) yield return go;
            }
        }

        private static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) yield break;
            yield return go;
            foreach (Transform c in go.m_Transform.m_Children.ToArray())
                foreach (GameObject x in Walk(c.gameObject, includeInactive)) yield return x;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (GameObject go in AllObjects(includeInactive)) yield return go;
                if (type == typeof(GameObject)) yield break;
            }
            foreach (GameObject go in AllObjects(includeInactive))
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        // The Transform class has a protected constructor (components come from AddComponent); this is the engine's own.
        private sealed class Transform_ : Transform { }
    }

    // The magic methods of a type, found once.
    internal sealed class Magic
    {
        /// <summary>
        /// Only these messages are looked up, so FixedUpdate, OnGUI, OnTransformParentChanged and
        /// the other messages Unity sends are never called here.
        /// </summary>
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
        // Needs the frame loop (Start, Update, LateUpdate) or application events.
        public bool InLoop => Start != null || Update != null || LateUpdate != null || OnApplicationQuit != null || OnApplicationPause != null || OnApplicationFocus != null;
        private static readonly Dictionary<Type, Magic> cache = new Dictionary<Type, Magic>();

        public static Magic Of(Type type)
        {
            if (cache.TryGetValue(type, out Magic m)) return m;
            m = new Magic
            {
                Awake = Find(type, "Awake"),
                OnEnable = Find(type, "OnEnable"),
                Start = Find(type, "Start"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                OnDisable = Find(type, "OnDisable"),
                OnDestroy = Find(type, "OnDestroy"),
                OnApplicationQuit = Find(type, "OnApplicationQuit"),
                OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool)),
            };
            cache[type] = m;
            return m;
        }

        private static MethodInfo Find(Type type, string name, params Type[] args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Behaviour) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (mi != null && !mi.IsAbstract && !mi.ContainsGenericParameters) return mi;
            }
            return null;
        }
    }
}
