// Stand-in for Unity's Time, Debug, Application, Screen, SystemInfo, Input and KeyCode, Resources and the
// small enums (RuntimePlatform, NetworkReachability). Time is engine time, advanced by Engine.Frame(), never
// the wall clock. Debug writes to standard error so that it does not mix with the player's screen.
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static double now, unscaledNow;
        private static float delta, unscaledDelta;
        private static int frames;
        private static float scale = 1f;

        public static float deltaTime => delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float time => (float)now;
        public static double timeAsDouble => now;
        public static float realtimeSinceStartup => (float)unscaledNow;
        public static int frameCount => frames;
        public static float timeScale
        {
            get { return scale; }
            set { if (value < 0) throw new ArgumentException("Time.timeScale can't be negative"); scale = value; }
        }

        internal static void BeginFrame(float step)
        {
            frames++;
            unscaledDelta = step;
            delta = step * scale;
            now += delta;
            unscaledNow += step;
        }

        internal static void Reset()
        {
            now = 0; unscaledNow = 0; delta = 0; unscaledDelta = 0; frames = 0; scale = 1f;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at false, whereas Unity reports true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        private static void Write(string prefix, object message) => Console.Error.WriteLine(prefix + (message ?? "Null"));
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => Engine.Version;
        public static string identifier => "com.tankmerger.game";

        // Settable for tests through the property; the game only reads it.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => PlayerLoop.Print("open url: " + url);
        public static void Quit() => Engine.quitRequested = true;

        internal static void ResetState()
        {
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size, whereas Unity reports the current size of the screen or window,
        /// which can change while the game runs.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class SystemInfo
    {
        public static string operatingSystem => "Android OS 13 / API-33 (stand-in device)";
    }

    public enum KeyCode { Tab = 9, Escape = 27 }

    // Keys come from the player loop's `key NAME` command: down during the frame after the command.
    public static class Input
    {
        private static readonly System.Collections.Generic.HashSet<KeyCode> pending = new System.Collections.Generic.HashSet<KeyCode>();
        private static readonly System.Collections.Generic.HashSet<KeyCode> down = new System.Collections.Generic.HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => down.Contains(key);

        internal static void PressKey(KeyCode key) => pending.Add(key);
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pending); pending.Clear(); }
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { pending.Clear(); down.Clear(); }
    }

    public static class Resources
    {
        /// <summary>
        /// Returns an operation that is already done and unloads nothing, whereas in Unity the
        /// unload runs asynchronously and isDone turns true later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        public bool isDone { get; private set; }
        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            completedHandlers?.Invoke(this);
            completedHandlers = null;
        }
        internal static AsyncOperation Done() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
    }
}
