/*
 * Holds the state of one tween: the target and value kind it changes, the start and end values,
 * timing, easing, repeat mode and the callback to run at the end.
 */
using UnityEngine;

namespace TankMerger
{
    // One running tween of TweenManager
    public class Tween
    {
        public delegate void OnTweenFinishedEvent(Tween tween);

        public enum Type
        {
            Position,
            PositionLocal,
            Rotation,
            Scale,
            Color
        }

        public enum RepeatMode
        {
            Once,
            Loop,
            Bounce
        }

        public enum InterpolationType
        {
            Linear,
            Smooth,
            EaseTo,
            EaseFrom,
            Bounce,
            Elastic
        }

        public Transform target;
        public Type type;
        public Vector3 from;
        public Vector3 to;
        public Color colorFrom;
        public Color colorTo;
        public float lifetime;
        public float timer;
        public float delay;
        public int direction = 1;
        public bool useUnscaledTime;
        public InterpolationType interpolationType;
        public RepeatMode repeatMode;
        public OnTweenFinishedEvent onFinished;

        public bool IsFinished()
        {
            // Only a Once tween can finish; Loop and Bounce tweens report false however long they
            // run, and a tween still in its delay is unfinished even with its timer past lifetime.
            return repeatMode == RepeatMode.Once && delay <= 0 && timer >= lifetime;
        }
    }
}
