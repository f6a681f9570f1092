// Stand-in for Unity's art, animation and sound objects: Texture2D (blank, real pixels), Sprite, Material, Shader,
// Renderer, Camera, Canvas, CanvasGroup, Animator (+ AnimatorStateInfo, RuntimeAnimatorController,
// StateMachineBehaviour), Animation (+ AnimationClip, AnimationState), ParticleSystem, AudioSource and AudioClip.
// They keep their state (playing, clip, speed, parameters) and draw or sound nothing; playing things end when
// their clip's length (or duration) has passed in engine time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = width;
            base.height = height;
            format = textureFormat;
            pixels = new Color[Math.Max(0, width * height)];
        }
        public TextureFormat format { get; private set; }
        public override int width { get { return base.width; } set { throw new NotSupportedException("Texture2D width is read-only"); } }
        public override int height { get { return base.height; } set { throw new NotSupportedException("Texture2D height is read-only"); } }
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color c) => pixels[Index(x, y)] = c;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height) throw new ArgumentException("Texture rectangle is out of bounds");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return block;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        private int Index(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
        internal Texture2D CloneTexture()
        {
            Texture2D copy = (Texture2D)ShallowClone();
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private Shader() { }
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        [NonSerialized] private Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] private Dictionary<int, Color> colors = new Dictionary<int, Color>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            floats = new Dictionary<int, float>(source.floats);
            colors = new Dictionary<int, Color>(source.colors);
        }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public float GetFloat(string n) => GetFloat(Shader.PropertyToID(n));
        public float GetFloat(int id) => floats.TryGetValue(id, out float f) ? f : 0f;
        public void SetFloat(string n, float v) => SetFloat(Shader.PropertyToID(n), v);
        public void SetFloat(int id, float v) => floats[id] = v;
        public Color GetColor(string n) => GetColor(Shader.PropertyToID(n));
        public Color GetColor(int id) => colors.TryGetValue(id, out Color c) ? c : Color.white;
        public void SetColor(string n, Color c) => SetColor(Shader.PropertyToID(n), c);
        public void SetColor(int id, Color c) => colors[id] = c;
        public bool HasProperty(string n) => HasProperty(Shader.PropertyToID(n));
        public bool HasProperty(int id) => floats.ContainsKey(id) || colors.ContainsKey(id);
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        public bool enabled { get; set; } = true;
        // Like Unity, reading material gives this renderer its own copy of the shared material.
        [NonSerialized] private bool instanced;
        public Material material
        {
            get
            {
                if (!instanced && m_Material != null) { m_Material = new Material(m_Material); instanced = true; }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; instanced = false; } }
        public int sortingOrder { get; set; }
    }

    public class Camera : Behaviour
    {
        private static Camera standIn;
        // The first active camera tagged MainCamera, else a stand-in one kept out of every scene.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                if (Object.IsNull(standIn)) standIn = Engine.NewPrefab("Main Camera").AddComponent<Camera>();
                return standIn;
            }
        }
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        // Screen-space overlay: screen points and world points are the same.
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Camera worldCamera { get; set; }
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    // ---------- Animator ----------
    public class RuntimeAnimatorController : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        public int shortNameHash => hash;
        public int fullPathHash => hash;
        public float normalizedTime => time;
        public float length => 1f;
        public float speed => 1f;
        public bool loop => false;
        public bool IsName(string name) => hash != 0 && (Animator.StringToHash(name) == hash || Animator.StringToHash(Last(name)) == hash);
        private static string Last(string n) { int i = n.LastIndexOf('.'); return i >= 0 ? n.Substring(i + 1) : n; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        [NonSerialized] private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] private readonly HashSet<int> triggers = new HashSet<int>();
        [NonSerialized] private int state;
        [NonSerialized] private float stateStart;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }

        // CRC-32 of the name, as Unity's hash.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);
        public void Play(int stateNameHash, int layer, float normalizedTime) { state = stateNameHash; stateStart = Time.time; }
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public void Rebind() { state = 0; }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);
        public void SetBool(string name, bool v) => bools[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => bools[id] = v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
        public void SetInteger(string name, int v) => ints[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => ints[id] = v;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out int v) ? v : 0;
        public void SetFloat(string name, float v) => floats[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => floats[id] = v;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
        public bool IsTrigger(int id) => triggers.Contains(id);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { hash = state, time = state == 0 ? 0f : (Time.time - stateStart) * speed };
    }

    // ---------- legacy Animation ----------
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public sealed class AnimationClip : Object
    {
        public float length;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public float frameRate { get; set; } = 60f;
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] private List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] private List<string> clipNames = new List<string>();
        [NonSerialized] private Dictionary<string, AnimationState> states;
        [NonSerialized] private float lastAdvance;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public void AddClip(AnimationClip c, string newName)
        {
            int i = clipNames.IndexOf(newName);
            if (i >= 0) clips[i] = c; else { clips.Add(c); clipNames.Add(newName); }
            states = null;
        }
        public AnimationClip GetClip(string n) { int i = clipNames.IndexOf(n); return i >= 0 ? clips[i] : null; }
        public int GetClipCount() => clips.Count;

        public AnimationState this[string n] { get { States.TryGetValue(n, out AnimationState s); return s; } }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    for (int i = 0; i < clips.Count; i++) states[clipNames[i]] = new AnimationState(clips[i], clipNames[i]);
                }
                return states;
            }
        }

        // Playing states run on engine time at their own speed until their clip's length.
        private void Advance()
        {
            float now = Time.time;
            float dt = now - lastAdvance;
            lastAdvance = now;
            if (dt <= 0) return;
            foreach (AnimationState s in States.Values)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : (s.clip != null && s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : wrapMode);
                if (w != WrapMode.Loop && w != WrapMode.PingPong && w != WrapMode.ClampForever && s.time >= s.length) { s.enabled = false; s.time = 0; }
            }
        }

        public bool Play() => clip != null && Play(NameOf(clip));
        public bool Play(string animation)
        {
            Advance();
            AnimationState target = this[animation];
            if (target == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState s in States.Values) if (s != target) { s.enabled = false; s.time = 0; }
            target.enabled = true;
            target.time = 0;
            return true;
        }
        public void Stop() { Advance(); foreach (AnimationState s in States.Values) { s.enabled = false; s.time = 0; } }
        public void Stop(string n) { Advance(); AnimationState s = this[n]; if (s != null) { s.enabled = false; s.time = 0; } }
        public bool isPlaying { get { Advance(); foreach (AnimationState s in States.Values) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string n) { Advance(); AnimationState s = this[n]; return s != null && s.enabled; }
        public void Rewind() { foreach (AnimationState s in States.Values) s.time = 0; }
        public void Sample() { }

        private string NameOf(AnimationClip c)
        {
            int i = clips.IndexOf(c);
            if (i >= 0) return clipNames[i];
            AddClip(c, c.name);
            return c.name;
        }
    }

    // ---------- ParticleSystem ----------
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private bool m_EmissionEnabled = true;
        [NonSerialized] private bool playing, paused;
        [NonSerialized] private float playStart;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            playing = true; paused = false; playStart = Time.time;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            playing = false; paused = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
        }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Stop(withChildren);
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            if (playing) paused = true;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Pause(false);
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public bool isPlaying => playing && !paused && (m_Loop || (Time.time - playStart) * m_SimulationSpeed < m_Duration);
        public bool isPaused => paused;
        public bool isStopped => !isPlaying && !paused;
        public bool IsAlive() => isPlaying;

        private IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }

        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public float simulationSpeed { get { return ps.m_SimulationSpeed; } set { ps.m_SimulationSpeed = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    // ---------- Audio ----------
    public sealed class AudioClip : Object
    {
        private AudioClip() { }
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    // Play() plays until Stop/Pause, or until the clip's length has passed (at the pitch) when not looping.
    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] private bool playing, paused;
        [NonSerialized] private float playStart, pausedAt;
        [SerializeField] private float m_Volume = 1f;

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get { return playing ? ((paused ? pausedAt : Time.time) - playStart) * Math.Abs(pitch) : 0f; } set { playStart = Time.time - value; } }

        public void Play() { playing = true; paused = false; playStart = Time.time; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; playStart += Time.time - pausedAt; } }
        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (loop || clip == null) return true;
                return (Time.time - playStart) * Math.Abs(pitch) < clip.length;
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
