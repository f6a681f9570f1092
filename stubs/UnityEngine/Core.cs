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
        public static float smoothDeltaTime => delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)now;
        public static double timeAsDouble => now;
        public static float unscaledTime => (float)unscaledNow;
        public static float realtimeSinceStartup => (float)unscaledNow;
        public static float timeSinceLevelLoad => (float)now;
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

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
        private static void Write(string prefix, object message) => Console.Error.WriteLine(prefix + (message ?? "Null"));
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => Engine.Version;
        public static string identifier => "com.tankmerger.game";
        public static string productName => "Tank Merger";
        public static string companyName => "Tank Merger";
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        // Settable for tests through the property; the game only reads it.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        private static string dataPath;
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tankmerger-data");
                    System.IO.Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        public static string temporaryCachePath => System.IO.Path.GetTempPath();

        public static void OpenURL(string url) => PlayerLoop.Print("open url: " + url);
        public static void Quit() => Engine.quitRequested = true;
        public static void Quit(int exitCode) => Quit();

        internal static void ResetState()
        {
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            isFocused = true;
        }
    }

    public enum SystemLanguage { English = 10, Unknown = 42 }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420f;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string operatingSystem => "Android OS 13 / API-33 (stand-in device)";
        public static string deviceModel => "Stand-in";
        public static string deviceName => "Stand-in";
        public static string deviceUniqueIdentifier => "standin-device";
        public static int systemMemorySize => 4096;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324
    }

    // Keys come from the player loop's `key NAME` command: down during the frame after the command.
    public static class Input
    {
        private static readonly System.Collections.Generic.HashSet<KeyCode> pending = new System.Collections.Generic.HashSet<KeyCode>();
        private static readonly System.Collections.Generic.HashSet<KeyCode> down = new System.Collections.Generic.HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool anyKey => down.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static int touchCount => 0;
        public static Vector3 mousePosition { get; internal set; }

        internal static void PressKey(KeyCode key) => pending.Add(key);
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pending); pending.Clear(); }
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { pending.Clear(); down.Clear(); }
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();
        public static T Load<T>(string path) where T : Object => null;
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }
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
