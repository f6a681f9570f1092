/*
 * Moves each target's local position to a new random point around a base position every LateUpdate
 * until its time runs out, then puts it back on that base. Shake creates a manager object when
 * none exists and either adds a record for the target or restarts the existing one, so a target
 * never has more than one shaking. A record remembers its base, its last offset and the position
 * it last set; comparing against that last position lets additive shakes notice when something
 * else moved the target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    // Shakes transforms around their position for a while
    public class ShakeManager : MonoBehaviour
    {
        private class Shaking
        {
            public Transform target;
            public float force;
            public float time;
            public float timer;
            public bool damped;
            public bool additive;
            public Vector3 basePosition;
            public Vector3 offset;
            public Vector3 appliedPosition;
        }

        private static ShakeManager instance;

        private List<Shaking> shakings = new List<Shaking>();

        private void Awake()
        {
            instance = this;
        }

        // damped: the shaking dies out towards its end
        // additive: shakes around wherever the target moves meanwhile (tweens, dragging) instead of its starting position
        public static void Shake(Transform target, float force, float time, bool damped, bool additive = false)
        {
            if (target == null)
            {
                return;
            }

            if (instance == null)
            {
                instance = new GameObject("ShakeManager").AddComponent<ShakeManager>();
            }

            instance.AddShaking(target, force, time, damped, additive);
        }

        private void AddShaking(Transform target, float force, float time, bool damped, bool additive)
        {
            // A repeated Shake on a target that is already shaking keeps the old base, so the
            // shaken position is never taken as the new rest point.
            Shaking shaking = shakings.Find(s => s.target == target);
            if (shaking == null)
            {
                shaking = new Shaking();
                shaking.target = target;
                shaking.basePosition = target.localPosition;
                shaking.offset = Vector3.zero;
                shaking.appliedPosition = target.localPosition;
                shakings.Add(shaking);
            }

            shaking.force = force;
            shaking.time = time;
            shaking.timer = 0;
            shaking.damped = damped;
            shaking.additive = additive;
        }

        private void LateUpdate()
        {
            // Iterates backwards so that RemoveAt does not skip the next record.
            for (int i = shakings.Count - 1; i >= 0; --i)
            {
                Shaking shaking = shakings[i];

                if (shaking.target == null)
                {
                    shakings.RemoveAt(i);
                    continue;
                }

                if (shaking.additive)
                {
                    // if something else moved the target this frame, it set a position without our offset
                    Vector3 current = shaking.target.localPosition;
                    // If the position is still the one set last frame, nothing else moved it, and
                    // the base is that position minus the offset. Otherwise the new position
                    // becomes the base: with base (0,0) and offset (0.2,0), a tween that moves the
                    // target to (1,0) makes (1,0) the base.
                    shaking.basePosition = current == shaking.appliedPosition ? current - shaking.offset : current;
                }

                shaking.timer += Time.deltaTime;
                if (shaking.timer >= shaking.time)
                {
                    shaking.target.localPosition = shaking.basePosition;
                    shakings.RemoveAt(i);
                    continue;
                }

                float strength = shaking.force;
                if (shaking.damped)
                {
                    // Fades linearly: with force 2 and time 1, the strength at timer 0.25 is 1.5.
                    strength *= 1f - (shaking.timer / shaking.time);
                }

                shaking.offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * strength;
                shaking.appliedPosition = shaking.basePosition + shaking.offset;
                shaking.target.localPosition = shaking.appliedPosition;
            }
        }
    }
}
