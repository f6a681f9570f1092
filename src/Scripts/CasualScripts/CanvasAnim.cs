/*
 * Plays a sprite flipbook on the attached Image, stepping one frame each time framesDelay seconds
 * build up. At the ends of the sequence it stops, wraps or bounces, depending on loopType.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    [RequireComponent(typeof(Image))]
    public class CanvasAnim : MonoBehaviour
    {
        public enum LoopType
        {
            Once,
            Loop,
            PingPong
        }

        public Sprite[] frames;
        public float framesDelay = 0.033f;
        public LoopType loopType = LoopType.Loop;
        public bool paused;

        float timer;
        int currentFrame;
        int direction = 1;
        bool stopped;
        Image image;

        void Start()
        {
            image = GetComponent<Image>();
        }

        void Update()
        {
            if (frames == null || stopped || paused)
                return;

            timer += Time.deltaTime;

            if (timer >= framesDelay)
            {
                // Subtracting keeps the leftover time, but at most one frame advances per Update,
                // so a long frame is caught up over later ones.
                timer -= framesDelay;
                // The first tick moves to frame 1, so frame 0 shows only after Loop wraps or
                // PingPong bounces back.
                currentFrame += direction;

                switch (loopType)
                {
                    case LoopType.Once:
                        if (IsAnimFinished())
                        {
                            currentFrame = frames.Length - 1;
                            stopped = true;
                        }
                        break;
                    case LoopType.Loop:
                        if (IsAnimFinished())
                        {
                            currentFrame = 0;
                        }
                        break;
                    case LoopType.PingPong:
                        if (IsAnimFinished())
                        {
                            // PingPong repeats each end frame: with 4 frames the shown sequence is
                            // 1, 2, 3, 3, 2, 1, 0, 0, 1.
                            direction = -direction;
                            if (direction > 0)
                                currentFrame = 0;
                            else currentFrame = frames.Length - 1;
                        }
                        break;
                }

                image.overrideSprite = frames[currentFrame];
            }
        }

        private bool IsAnimFinished()
        {
            if (direction < 0)
                return currentFrame < 0;
            else
                return currentFrame >= frames.Length;
        }
    }
}
