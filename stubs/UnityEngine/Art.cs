// Stand-in for Unity's art, animation and sound objects: Texture2D (blank, real pixels), Sprite, Material, Shader,
// Renderer, Camera, CanvasGroup, Animator (+ AnimatorStateInfo, StateMachineBehaviour), Animation (+ AnimationClip,
// AnimationCurve, AnimationState), ParticleSystem, AudioSource and AudioClip. They keep their state (playing, clip, speed,
// parameters) and draw or sound nothing; playing animations and sounds end when their clip's length has passed
// in engine time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        public Texture2D(int width, int height)
        {
            base.width = width;
            base.height = height;
            pixels = new Color[Math.Max(0, width * height)];
        }
        public override int width { get { return base.width; } set { throw new NotSupportedException("Texture2D width is read-only"); } }
        public override int height { get { return base.height; } set { throw new NotSupportedException("Texture2D height is read-only"); } }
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
            // Unity accepts an array longer than width*height, but this stub throws unless the
            // length matches exactly.
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        /// <summary>
        /// Does nothing here, while Unity's Apply uploads the pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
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

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private Shader() { }
        /// <summary>
        /// Never null here: any name gives a new shader, while Unity returns null for a shader it
        /// cannot find.
        /// </summary>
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
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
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
                // Unity returns null when no camera qualifies, but this stub makes a camera
                // instead.
                if (Object.IsNull(standIn)) standIn = Engine.NewPrefab("Main Camera").AddComponent<Camera>();
                return standIn;
            }
        }
        // Screen-space overlay: screen points and world points are the same.
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] private int state;

        public float speed { get; set; } = 1f;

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

        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        /// <summary>
        /// Only records the state and ignores layer and normalizedTime, while Unity plays the state
        /// from that time on that layer.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { state = stateNameHash; }

        public void SetBool(string name, bool v) => bools[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => bools[id] = v;
    }

    // ---------- legacy Animation ----------
    public enum WrapMode { Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public sealed class AnimationCurve
    {
        internal readonly float lastKeyTime;
        private AnimationCurve(float lastKeyTime) { this.lastKeyTime = lastKeyTime; }
        /// <summary>
        /// Only the later time is kept, as the clip's length. The values are dropped, whereas a
        /// Unity curve evaluates between them.
        /// </summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(Math.Max(timeStart, timeEnd));
    }

    public sealed class AnimationClip : Object
    {
        [NonSerialized] private readonly Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();
        // A clip is as long as its latest key over all its curves.
        public float length { get { float last = 0f; foreach (AnimationCurve c in curves.Values) last = Math.Max(last, c.lastKeyTime); return last; } }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "/" + type.FullName + "." + propertyName;
            if (curve == null) curves.Remove(key); else curves[key] = curve;
        }
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip) { this.clip = clip; }
        public AnimationClip clip { get; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public bool enabled { get; set; }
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

        public AnimationState this[string n] { get { States.TryGetValue(n, out AnimationState s); return s; } }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    for (int i = 0; i < clips.Count; i++) states[clipNames[i]] = new AnimationState(clips[i]);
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
        public bool isPlaying { get { Advance(); foreach (AnimationState s in States.Values) if (s.enabled) return true; return false; } }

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
        [NonSerialized] private bool playing;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            playing = true;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
        }

        private IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
    }

    // ---------- Audio ----------
    public sealed class AudioClip : Object
    {
        private AudioClip() { }
        public float length { get; private set; }
    }

    // Play() plays until Stop/Pause, or until the clip's length has passed (at the pitch) when not looping.
    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] private bool playing, paused;
        [NonSerialized] private float playStart;
        [SerializeField] private float m_Volume = 1f;

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        public void Play() { playing = true; paused = false; playStart = Time.time; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                // Unity does not play a source with no clip, so its isPlaying stays false, but
                // this stub reports true.
                if (loop || clip == null) return true;
                return (Time.time - playStart) * Math.Abs(pitch) < clip.length;
            }
        }
    }

}
