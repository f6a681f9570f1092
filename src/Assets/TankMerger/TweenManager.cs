/*
 * Runs every property animation from one shared list. Callers register tweens through AddTween or
 * the color helpers. Update then advances each tween every frame and writes position, local
 * position, local rotation, local scale or color onto its target. A tween first waits out its
 * delay, then runs its timer up to its lifetime. At that point Once tweens fire onFinished and are
 * dropped, while Loop and Bounce tweens restart. Static helpers supply the easing curves,
 * Catmull-Rom path placement and the color write that color tweens share.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    public class TweenManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake with no check, so GetInstance returns the last TweenManager to wake, or
        /// null before any has woken.
        /// </summary>
        public static TweenManager instance;
        List<Tween> tweens;

        public static TweenManager GetInstance()
        {
            return instance;
        }

        void Awake()
        {
            instance = this;
            tweens = new List<Tween>();
        }

        void Update()
        {
            // Finished tweens are collected and removed after the loop, because removing them
            // inside it would shift the indexes being walked.
            List<Tween> finishedTweens = new List<Tween>();

            for (int i = 0; i < tweens.Count; ++i)
            {
                Tween tween = tweens[i];

                if (tween.useUnscaledTime)
                {
                    // Unscaled time keeps the tween moving while Time.timeScale is zero.
                    tween.timer += Time.unscaledDeltaTime;
                }
                else
                {
                    tween.timer += Time.deltaTime;
                }

                // -> Delay tween
                if (tween.delay > 0)
                {
                    // When the delay runs out, the timer restarts at zero, so waiting never counts
                    // toward the lifetime. In that same frame the tween writes its from value.
                    if (tween.timer >= tween.delay)
                    {
                        tween.delay = 0;
                        tween.timer = 0;
                    }
                    else
                    {
                        // While waiting, the target is not touched, and AddTween skipped the start
                        // value for delayed tweens.
                        continue;
                    }
                }

                // -> TWEENING
                if (tween.timer >= tween.lifetime)
                {
                    switch (tween.repeatMode)
                    {
                        // The timer is clamped so this frame still writes the exact end value; the
                        // callback fires only after the loop.
                        case Tween.RepeatMode.Once:
                            tween.timer = tween.lifetime;
                            finishedTweens.Add(tween);
                            break;
                        case Tween.RepeatMode.Loop:
                            // Restarting at zero makes this frame write the from value, so a loop
                            // jumps back to its start right after the callback.
                            tween.timer = 0;
                            tween.onFinished?.Invoke(tween);
                            break;
                        case Tween.RepeatMode.Bounce:
                            tween.timer = 0;
                            // Flipping direction makes the next leg run from the end back to the
                            // start, and each leg takes the full lifetime.
                            tween.direction = -tween.direction;
                            if (tween.onFinished != null) { tween.onFinished.Invoke(tween); }
                            break;
                        default:
                            break;
                    }
                }

                // A zero lifetime jumps straight to the end. Otherwise the fraction runs from 0 to
                // 1: 0.3 s into a 1.2 s tween gives 0.25, which Smooth eases to 0.15625.
                float interpPos = tween.lifetime > 0 ? tween.timer / tween.lifetime : 1f;

                if (tween.direction < 0)
                {
                    // Reversing the raw fraction before easing makes the backward leg of a bounce
                    // mirror the forward leg in time.
                    interpPos = 1f - interpPos;
                }

                interpPos = Interpolate(interpPos, tween.interpolationType);

                switch (tween.type)
                {
                    case Tween.Type.Position:
                        Vector3 pos = tween.target.position;
                        pos = (tween.to * interpPos) + (tween.from * (1f - interpPos));
                        tween.target.position = pos;
                        break;
                    case Tween.Type.PositionLocal:
                        Vector3 locPos = tween.target.localPosition;
                        locPos = (tween.to * interpPos) + (tween.from * (1f - interpPos));
                        tween.target.localPosition = locPos;
                        break;
                    case Tween.Type.Rotation:
                        Vector3 rot = tween.target.localRotation.eulerAngles;
                        // Euler angles are blended as plain numbers, so going from 350 to 10
                        // degrees turns through 180 instead of the 20-degree way.
                        rot = (tween.to * interpPos) + (tween.from * (1f - interpPos));
                        tween.target.localRotation = Quaternion.Euler(rot);
                        break;
                    case Tween.Type.Scale:
                        Vector3 scale = tween.target.localScale;
                        scale = (tween.to * interpPos) + (tween.from * (1f - interpPos));
                        tween.target.localScale = scale;
                        break;
                    case Tween.Type.Color:
                        // Color tweens ignore from and to and blend colorFrom and colorTo, which
                        // AddColorTween fills in.
                        Color col = Color.Lerp(tween.colorFrom, tween.colorTo, interpPos);
                        SetObjectColor(tween.target, col);
                        break;
                    default:
                        break;
                }
            }

            // Destroy finished tweens
            for (int i = 0; i < finishedTweens.Count; ++i)
            {
                // Callbacks run before removal. A callback that starts a follow-up tween on the
                // same target is unaffected, since only this tween object is removed.
                finishedTweens[i].onFinished?.Invoke(finishedTweens[i]);
                tweens.Remove(finishedTweens[i]);
            }
        }

        void OnDestroy()
        {
            // Snaps every live tween to its end value without firing any onFinished callbacks.
            RemoveAllTweens(true);
        }

        /// <summary>
        /// Logs and returns null for a null target. With no delay the start value is written at
        /// once, so the target never shows a stale frame. Color tweens get their start color from
        /// AddColorTween instead.
        /// </summary>
        public Tween AddTween(Transform target, Tween.Type type, Vector3 from, Vector3 to, float time, Tween.InterpolationType interpolationType = Tween.InterpolationType.Smooth,
            Tween.RepeatMode repeatMode = Tween.RepeatMode.Once, float delay = 0, Tween.OnTweenFinishedEvent onFinishedEvent = null)
        {
            if (target == null)
            {
                Debug.LogError("Trying to add a tween to something fishy... Aborting.");
                return null;
            }

            var tween = new Tween();
            tween.target = target;
            tween.type = type;
            tween.from = from;
            tween.to = to;
            tween.lifetime = time;
            tween.interpolationType = interpolationType;
            tween.repeatMode = repeatMode;
            tween.delay = delay;
            tween.onFinished = onFinishedEvent;
            tween.direction = 1;
            tween.timer = 0;

            if (delay <= 0)
            {
                switch (tween.type)
                {
                    case Tween.Type.Position:
                        tween.target.position = from;
                        break;
                    case Tween.Type.PositionLocal:
                        tween.target.localPosition = from;
                        break;
                    case Tween.Type.Rotation:
                        tween.target.localRotation = Quaternion.Euler(from);
                        break;
                    case Tween.Type.Scale:
                        tween.target.localScale = from;
                        break;
                    default:
                        break;
                }
            }

            tweens.Add(tween);

            return tween;
        }

        public Tween AddColorTween(Transform target, Color from, Color to, float time,
            float delay = 0, Tween.OnTweenFinishedEvent onFinishedEvent = null)
        {
            // The base tween is created with no delay or callback. Both are set on the returned
            // object below, before any Update can run.
            var tween = AddTween(target, Tween.Type.Color, Vector3.one, Vector3.one, time, Tween.InterpolationType.Smooth, Tween.RepeatMode.Once, 0, null);
            if (tween == null)
            {
                return null;
            }

            tween.colorFrom = from;
            tween.colorTo = to;
            tween.delay = delay;
            tween.onFinished = onFinishedEvent;

            if (delay <= 0)
            {
                SetObjectColor(target, from);
            }

            return tween;
        }

        public Tween FadeIn(Transform target, float time, float delay = 0, Tween.OnTweenFinishedEvent onFinishedEvent = null)
        {
            // Transparent white is applied at once, even when a delay is given, so the target
            // stays hidden while it waits.
            Color col = new Color(1f, 1f, 1f, 0f);
            SetObjectColor(target, col);

            return AddColorTween(target, col, Color.white, time, delay, onFinishedEvent);
        }

        public Tween FadeOut(Transform target, float time, float delay = 0, Tween.OnTweenFinishedEvent onFinishedEvent = null)
        {
            // Fades from opaque white, which replaces any tint on Image, Text or renderer targets;
            // CanvasGroup targets only have their alpha changed.
            return AddColorTween(target, Color.white, new Color(1f, 1f, 1f, 0f), time, delay, onFinishedEvent);
        }

        public bool AreAnyTweensActiveForTransform(Transform transform)
        {
            int count = tweens.Count;

            for (int i = 0; i < count; ++i)
            {
                if (tweens[i].target == transform && !tweens[i].IsFinished())
                {
                    return true;
                }
            }

            return false;
        }

        public void RemoveDelaysFromTransformTweens(Transform transform)
        {
            int count = tweens.Count;

            for (int i = 0; i < count; ++i)
            {
                if (tweens[i].target == transform && tweens[i].delay > 0)
                {
                    // A tiny positive delay, rather than zero, keeps the delay branch in Update
                    // alive for one frame, and that branch resets the timer. Setting zero would
                    // let the time already spent waiting count toward the tween.
                    tweens[i].delay = 0.001f;
                }
            }
        }

        public void RemoveTweensFromTransform(Transform transform, bool finish = false)
        {
            // Matches are gathered first and removed in a second pass, so the scan never walks a
            // shrinking list.
            List<Tween> tweensToRemove = new List<Tween>();

            int count = tweens.Count;

            for (int i = 0; i < count; ++i)
            {
                if (tweens[i].target == transform)
                {
                    tweensToRemove.Add(tweens[i]);
                }
            }

            for (int i = 0; i < tweensToRemove.Count; ++i)
            {
                if (finish)
                {
                    // Finishing snaps the target to its end value but does not fire onFinished.
                    FinishTween(tweensToRemove[i]);
                }
                tweens.Remove(tweensToRemove[i]);
            }
        }

        public void RemoveAllTweens(bool finish = false)
        {
            if (finish)
            {
                int count = tweens.Count;
                for (int i = 0; i < count; ++i)
                {
                    // Destroyed targets compare equal to null in Unity, so they are skipped rather
                    // than written to.
                    if (tweens[i].target != null)
                    {
                        FinishTween(tweens[i]);
                    }
                }
            }
            tweens.Clear();
        }

        public void RemoveTween(Tween tween)
        {
            if (tweens.Contains(tween))
            {
                tweens.Remove(tween);
            }
        }

        public void FinishTween(Tween tween)
        {
            // After this reset, a tween left in the list with no pending delay looks like a
            // completed Once tween. The next Update fires its onFinished and removes it.
            tween.timer = tween.lifetime;
            tween.direction = 1;
            tween.repeatMode = Tween.RepeatMode.Once;

            switch (tween.type)
            {
                case Tween.Type.Position:
                    tween.target.position = tween.to;
                    break;
                case Tween.Type.PositionLocal:
                    tween.target.localPosition = tween.to;
                    break;
                case Tween.Type.Rotation:
                    tween.target.localRotation = Quaternion.Euler(tween.to);
                    break;
                case Tween.Type.Scale:
                    tween.target.localScale = tween.to;
                    break;
                case Tween.Type.Color:
                    SetObjectColor(tween.target, tween.colorTo);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps 0–1 progress through an easing curve; each curve gives 0 at 0 and about 1 at 1. At
        /// 0.5: Linear gives 0.5, Smooth 0.5, EaseTo 0.75 and EaseFrom 0.25.
        /// </summary>
        public static float Interpolate(float v, Tween.InterpolationType interpolation)
        {
            switch (interpolation)
            {
                case Tween.InterpolationType.Linear:
                    return v;

                case Tween.InterpolationType.Smooth:
                    return v * v * (3f - 2f * v);

                case Tween.InterpolationType.EaseTo:
                    return 1f - ((1f - v) * (1f - v));

                case Tween.InterpolationType.EaseFrom:
                    return v * v;

                case Tween.InterpolationType.Bounce:
                    // Four parabolic arcs, each later arc with a higher minimum. At v = 1 the last
                    // arc gives 7.5625 × (1 − 2.625/2.75)² + 0.984375 = 1.
                    if (v < (1 / 2.75f))
                    {
                        return 7.5625f * v * v;
                    }
                    else if (v < (2 / 2.75f))
                    {
                        float value = v - (1.5f / 2.75f);
                        return 7.5625f * (value) * value + .75f;
                    }
                    else if (v < (2.5 / 2.75))
                    {
                        float value = v - (2.25f / 2.75f);
                        return 7.5625f * (value) * value + .9375f;
                    }
                    else
                    {
                        float value = v - (2.625f / 2.75f);
                        return 7.5625f * (value) * value + .984375f;
                    }

                case Tween.InterpolationType.Elastic:
                    float a = 0;
                    float period = 0.3f;

                    if (v == 0) { return 0; }
                    if (v == 1) { return 1; }
                    float s = period / 4;

                    // Since a starts at 0, this branch always sets a to 1 and leaves s at 0.075.
                    if (a < 1)
                    {
                        a = 1;
                    }
                    else
                    {
                        s = period * Mathf.Asin(1 / a) / (2 * Mathf.PI);
                    }

                    // Decays by 2^(−10v) while oscillating with a 0.3 period, so the value
                    // overshoots 1 (about 1.35 at v = 0.15) and settles onto it.
                    return a * Mathf.Pow(2, -10 * v) * Mathf.Sin((v - s) * (2 * Mathf.PI) / period) + 1;

                default:
                    return v;
            }
        }

        public static void PutOnPath(Transform target, UnityEngine.Vector3[] path, float percent)
        {
            // Rebuilds the control points on every call; the overload that takes control points
            // lets a caller compute them once.
            target.position = Catmull(GeneratePathControlPoints(path), percent);
        }

        public static void PutOnPath(Transform target, UnityEngine.Vector3[] path, UnityEngine.Vector3[] controlPoints, float percent)
        {
            target.position = Catmull(controlPoints, percent);
        }

        public static void PutOnPath(Transform target, Transform[] path, float percent)
        {
            Vector3[] pathPositions = new Vector3[path.Length];

            for (int i = 0; i < path.Length; ++i)
            {
                pathPositions[i] = path[i].position;
            }

            target.position = Catmull(GeneratePathControlPoints(pathPositions), percent);
        }

        // Catmull-Rom equation
        private static Vector3 Catmull(Vector3[] pts, float t)
        {
            // n control points give n − 3 sections, and t picks a section and a local u. For 6
            // points and t = 0.5, that is 3 sections, section 1, u = 0.5. At t = 1 the section is
            // clamped to the last one with u = 1. The formula gives b at u = 0 and c at u = 1, so
            // that lands on the final path point.
            int numSections = pts.Length - 3;
            int currPt = Mathf.Min(Mathf.FloorToInt(t * (float)numSections), numSections - 1);
            float u = t * (float)numSections - (float)currPt;

            Vector3 a = pts[currPt];
            Vector3 b = pts[currPt + 1];
            Vector3 c = pts[currPt + 2];
            Vector3 d = pts[currPt + 3];

            return .5f * (
                        (-a + (3f * b) - (3f * c) + d) * (u * u * u)
                        + (2f * a - 5f * b + 4f * c - d) * (u * u)
                        + (-a + c) * u
                        + 2f * b);
        }

        public static Vector3[] GeneratePathControlPoints(Vector3[] path)
        {
            Vector3[] suppliedPath;
            Vector3[] vector3s;

            //create and store path points:
            suppliedPath = path;

            //populate calculate path;
            int offset = 2;
            // The path is copied one slot in, leaving room for an extra control point at each end.
            vector3s = new Vector3[suppliedPath.Length + offset];
            System.Array.Copy(suppliedPath, 0, vector3s, 1, suppliedPath.Length);

            //populate start and end control points:
            vector3s[0] = vector3s[1] + (vector3s[1] - vector3s[2]);
            // The end points are mirrored across the path ends so the curve starts and stops on
            // the real path points. Path (0,0), (1,0), (2,0) gets (−1,0) and (3,0).
            vector3s[vector3s.Length - 1] = vector3s[vector3s.Length - 2] + (vector3s[vector3s.Length - 2] - vector3s[vector3s.Length - 3]);

            //is this a closed, continuous loop? yes? well then so let's make a continuous Catmull-Rom spline!
            if (vector3s[1] == vector3s[vector3s.Length - 2])
            {
                // On a closed path the end control points wrap across the join. The first becomes
                // the second-to-last path point and the last becomes the second path point, so the
                // curve runs through the joint smoothly.
                Vector3[] tmpLoopSpline = new Vector3[vector3s.Length];
                System.Array.Copy(vector3s, tmpLoopSpline, vector3s.Length);
                tmpLoopSpline[0] = tmpLoopSpline[tmpLoopSpline.Length - 3];
                tmpLoopSpline[tmpLoopSpline.Length - 1] = tmpLoopSpline[2];
                vector3s = new Vector3[tmpLoopSpline.Length];
                System.Array.Copy(tmpLoopSpline, vector3s, tmpLoopSpline.Length);
            }

            return vector3s;
        }

        public static void SetObjectColor(Transform target, Color newColor)
        {
            // Only the first matching component is written. A CanvasGroup takes just the alpha,
            // and an object with none of these components is left unchanged. Renderer.material
            // gives that renderer its own material instance.
            if (target.GetComponent<CanvasGroup>())
            {
                target.GetComponent<CanvasGroup>().alpha = newColor.a;
            }
            else if (target.GetComponent<Renderer>())
            {
                target.GetComponent<Renderer>().material.color = newColor;
            }
            else if (target.GetComponent<UnityEngine.UI.Image>())
            {
                target.GetComponent<UnityEngine.UI.Image>().color = newColor;
            }
            else if (target.GetComponent<UnityEngine.UI.Text>())
            {
                target.GetComponent<UnityEngine.UI.Text>().color = newColor;
            }
            else if (target.GetComponent<TMPro.TextMeshProUGUI>())
            {
                target.GetComponent<TMPro.TextMeshProUGUI>().color = newColor;
            }
        }
    }
}
