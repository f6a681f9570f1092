/*
 * A spawned enemy instance that EnemiesManager creates, positions and destroys. It places itself
 * at the fight position, runs its intro callback at once, and destroys itself when killed or sent
 * out. It reports its intro, kill and retreat animation state, which
 * EnemiesManager.AnyAnimationIsOngoing reads. SpawnExplosion plays a particle effect at a random
 * one of the manager's explosion positions.
 */
using System.Collections;
using HUF.Utils.Configs.API;
using TankMerger.Configs;
using UnityEngine;

namespace TankMerger.Enemies
{
    public class Enemy : MonoBehaviour
    {
        [SerializeField] private Material flashingMaterial;
        
        private static readonly int FlashAmount = Shader.PropertyToID("_FlashAmount");
        
        private static readonly int FlashColor = Shader.PropertyToID("_FlashColor");
        
        private Tween introTween;
        private Tween retreatTween;

        /// <summary>
        /// True from Kill until killAnimationTime has passed.
        /// </summary>
        private bool killAnimationOngoing;

        private bool introFinished = true;

        private void Start()
        {
            // Uses the manager singleton, so the EnemiesManager must have awakened before this
            // enemy starts.
            this.transform.position = EnemiesManager.GetInstance().inFightPosition.position;
        }

        public void MoveIn(Tween.OnTweenFinishedEvent onMoveInFinished)
        {
            Debug.LogWarning("Move in animation started");
            
            var fromPos = EnemiesManager.GetInstance().initialPosition.position;
            var toPos = EnemiesManager.GetInstance().inFightPosition.position;

            this.gameObject.SetActive(true);

            // Delegates are immutable, so this only extends the local copy. The caller's delegate
            // and OnIntroTweenFinished both run on the Invoke below.
            onMoveInFinished += OnIntroTweenFinished;

            float animationTime = EnemiesManager.GetInstance().introAnimationTime;
            float animationDelay = EnemiesManager.GetInstance().introAnimationDelay;
            
            EnemiesManager.GetInstance().PlaySpawnEnemyParticles();
            
            // No tween is created here; the finish callback runs at once with a null tween, so the
            // manager shows the HP bar in the same call.
            onMoveInFinished.Invoke(null);
        }

        private void OnIntroTweenFinished(Tween tween)
        {
            introTween = null;
        }

        public void Kill()
        {
            killAnimationOngoing = true;
            EnemiesManager.GetInstance().PlayExplosionParticles();
            // Destroy takes effect at the end of the frame.
            Destroy(this.gameObject);

            // The coroutine runs on the manager, because coroutines started on this object stop
            // once it is destroyed.
            EnemiesManager.GetInstance().StartCoroutine(MarkKillAnimationFinished());
        }

        public void MoveOut()
        {
            EnemiesManager.GetInstance().PlayExplosionParticles();
            // Removes the enemy at once, with explosion particles and no retreat tween.
            Destroy(this.gameObject);
        }

        private IEnumerator MarkKillAnimationFinished()
        {
            yield return new WaitForSeconds(EnemiesManager.GetInstance().killAnimationTime);
            killAnimationOngoing = false;
        }
        
        private void ClearCurrentAnimations()
        {
            if (retreatTween != null)
            {
                TweenManager.GetInstance().RemoveTween(retreatTween);
                retreatTween = null;
            }
        }

        private void OnRetreatAnimationFinished(Tween tween)
        {
            Destroy(gameObject);
            retreatTween = null;
        }

        /// <summary>
        /// Adds a smooth, one-shot position tween from one point to another through TweenManager
        /// and returns it, so it can be kept and later removed.
        /// </summary>
        private Tween AnimateMove(Vector3 from, Vector3 to, float animationTime, float animationDelay,
                                  Tween.OnTweenFinishedEvent onAnimationFinished)
        {
            return TweenManager.GetInstance()
                .AddTween(transform, Tween.Type.Position, from, to, animationTime, Tween.InterpolationType.Smooth,
                          Tween.RepeatMode.Once, animationDelay, onAnimationFinished);
        }

        public bool IntroAnimationOngoing()
        {
            // The intro counts as ongoing while a tween is stored or introFinished is false.
            return introTween != null || !introFinished;
        }

        public bool KillAnimationOngoing()
        {
            return killAnimationOngoing;
        }

        public bool RetreatAnimationOngoing()
        {
            return retreatTween != null;
        }

        public Vector3 GetRandomExplosionPos()
        {
            var poses = EnemiesManager.GetInstance().GetExplosionPositions();
            // With no positions set, the enemy's own position is used as the fallback.
            if (poses == null || poses.Length == 0)
            {
                Debug.LogError("No explosions position set! Using image center as fallback!");
                return this.transform.position;
            }

            // The int overload of Random.Range excludes the maximum, so every index is valid.
            return poses[Random.Range(0, poses.Length)].position;
        }

        public void SpawnExplosion()
        {
            var randomPos = this.GetRandomExplosionPos();
            ParticlesManager.GetInstance().PlayEnemyExplosionParticle(randomPos);
        }
    }
}
