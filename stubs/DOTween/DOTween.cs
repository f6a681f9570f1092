// Stand-in for DOTween (namespace DG.Tweening): real tweens over engine time. Running tweens are kept in a
// list and advanced every frame by a hidden runner object (made on first use, kept across scene loads) by
// Time.deltaTime, or Time.unscaledDeltaTime after SetUpdate(true). A tween reads its start value when it
// starts, eases towards its end value, calls OnComplete at the end and is then killed; a tween whose target
// object was destroyed stops. Tweens play at once when made (DOTween's auto-play); a Sequence plays the
// tweens appended or inserted in it on its own timeline.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub defines only these eight eases; DOTween's own Ease also has others, such as the
    /// Sine, Expo, Back, Elastic and Bounce families, which cannot be used here.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
    }

    public abstract class Tween
    {
        internal float duration;
        internal Ease ease;
        internal bool unscaledTime;
        internal TweenCallback onComplete;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal float elapsed;
        internal Sequence parent;

        // Reads the start values (when the tween starts).
        internal abstract void Startup();

        // Sets the targets to their values at this time of the tween (0..duration).
        internal abstract void ApplyAt(float time, bool withCallbacks);

        internal abstract bool TargetDestroyed();

        internal float EasedFraction(float time)
        {
            float t = duration <= 0f ? 1f : Math.Clamp(time / duration, 0f, 1f);
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                default: return t;
            }
        }

        // Moves the tween to this time of its own, starting and completing it as it passes those points.
        internal void Goto(float time, bool withCallbacks)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            ApplyAt(Math.Min(time, duration), withCallbacks);
            if (time >= duration && !completed)
            {
                completed = true;
                if (withCallbacks)
                {
                    onComplete?.Invoke();
                }
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly UnityEngine.Object target;
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> interpolate;
        private readonly T endValue;
        private T startValue;

        internal TweenerCore(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.interpolate = interpolate;
            ease = DOTween.defaultEaseType;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void ApplyAt(float time, bool withCallbacks)
        {
            setter(interpolate(startValue, endValue, EasedFraction(time)));
        }

        internal override bool TargetDestroyed()
        {
            return target == null;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t.killed || t.parent != null || t == this)
            {
                return this;
            }
            DOTween.Detach(t);
            t.parent = this;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void ApplyAt(float time, bool withCallbacks)
        {
            float timeline = duration * EasedFraction(time);
            foreach (KeyValuePair<float, Tween> item in items)
            {
                float local = timeline - item.Key;
                if (local < 0f || (item.Value.completed && local >= item.Value.duration))
                {
                    continue;
                }
                item.Value.Goto(time >= duration ? item.Value.duration : local, withCallbacks);
            }
        }

        internal override bool TargetDestroyed()
        {
            foreach (KeyValuePair<float, Tween> item in items)
            {
                if (item.Value.TargetDestroyed())
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        private static readonly List<Tween> running = new List<Tween>();
        private static Runner runner;

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        // Kills every tween (without completing them); the number killed.
        public static int KillAll()
        {
            int count = running.Count;
            foreach (Tween tween in running.ToArray())
            {
                Kill(tween);
            }
            return count;
        }

        internal static void Add(Tween tween)
        {
            if ((object)runner != null && runner == null)
            {
                // The runner was destroyed with the world it ran in (an engine reset): so are its tweens.
                KillAll();
                runner = null;
            }
            running.Add(tween);
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
        }

        internal static void Detach(Tween tween)
        {
            running.Remove(tween);
        }

        internal static void Kill(Tween tween)
        {
            tween.killed = true;
            tween.playing = false;
            running.Remove(tween);
        }

        private static void Advance(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in running.ToArray())
            {
                if (tween.killed || !tween.playing)
                {
                    continue;
                }
                if (tween.TargetDestroyed())
                {
                    Kill(tween);
                    continue;
                }
                tween.elapsed += tween.unscaledTime ? unscaledDeltaTime : deltaTime;
                try
                {
                    tween.Goto(tween.elapsed, true);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a failing tween or callback is reported and the tween stops.
                    UnityEngine.Debug.LogError(e.ToString());
                    Kill(tween);
                    continue;
                }
                if (tween.completed)
                {
                    Kill(tween);
                }
            }
        }

        private sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                Advance(Time.deltaTime, Time.unscaledDeltaTime);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease == Ease.Unset ? DOTween.defaultEaseType : ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // true: the tween runs on unscaled time (it goes on while Time.timeScale is 0).
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaledTime = isIndependentUpdate;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed)
            {
                t.playing = true;
            }
            return t;
        }

        // Sends the tween to its end (calling OnComplete when withCallbacks) and kills it.
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null || t.killed || t.parent != null)
            {
                return;
            }
            t.elapsed = t.duration;
            t.Goto(t.duration, withCallbacks);
            DOTween.Kill(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var tween = new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), duration, LerpVector3);
            DOTween.Add(tween);
            return tween;
        }

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var tween = new TweenerCore<Vector2>(target, () => target.anchorMin, v => target.anchorMin = snapping ? Round(v) : v,
                endValue, duration, LerpVector2);
            DOTween.Add(tween);
            return tween;
        }

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var tween = new TweenerCore<Vector2>(target, () => target.anchorMax, v => target.anchorMax = snapping ? Round(v) : v,
                endValue, duration, LerpVector2);
            DOTween.Add(tween);
            return tween;
        }

        private static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        private static Vector2 LerpVector2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        private static Vector2 Round(Vector2 v)
        {
            return new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y));
        }
    }
}
