/*
 * Hosts the pooled visual effects: particle bursts, floating reward texts and bouncy coins. Each
 * spawn takes a free object from its ObjectPool and does nothing if the pool returns null.
 * Floating texts are animated through TweenManager, and their finish callbacks hide the object and
 * reset its colour so the pool can reuse it. When they finish, they also bounce the matching HUD
 * counter. The static helpers at the end restart or hide ParticleSystems that live outside the
 * pools.
 */
using UnityEngine;

namespace TankMerger
{
    public class ParticlesManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so GetInstance returns null until this component has woken. If
        /// several instances exist, the one that woke last wins.
        /// </summary>
        private static ParticlesManager instance;

        public ObjectPool flashParticlesPool;
        public ObjectPool bossExplosionParticlesPool;
        public ObjectPool enemyExplosionParticlesPool;
        public ObjectPool smokeParticlesPool;
        public ObjectPool floatingTextsPool;
        public ObjectPool floatingTextsPoolWithGem;
        public ObjectPool bouncyCoinsPool;

        /// <summary>
        /// Inspector toggle for testing. Update clears it on the next frame, so each tick spawns
        /// exactly one coin at the origin.
        /// </summary>
        public bool debugSpawnBounxyCoin;

        public static ParticlesManager GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            if (debugSpawnBounxyCoin)
            {
                debugSpawnBounxyCoin = false;
                SpawnBouncyCoin(Vector3.zero);
            }
        }

        /// <summary>
        /// Positions the pooled container and resets its rotation to identity. It then plays every
        /// active ParticleSystem beneath it, so one container can hold several layered effects.
        /// </summary>
        public void PlayParticleFromPool(ObjectPool pool, Vector3 position)
        {
            GameObject particleContainer = pool.GetFreeObject();
            if (particleContainer != null)
            {
                particleContainer.transform.position = position;
                particleContainer.transform.rotation = Quaternion.identity;
                foreach (ParticleSystem particle in particleContainer.GetComponentsInChildren<ParticleSystem>())
                    particle.Play();
            }
        }

        public void PlayFlashParticle(Vector3 position)
        {
            PlayParticleFromPool(flashParticlesPool, position);
        }

        public void PlayExplosionParticle(Vector3 position)
        {
            PlayParticleFromPool(bossExplosionParticlesPool, position);
        }

        public void PlayEnemyExplosionParticle(Vector3 position)
        {
            PlayParticleFromPool(enemyExplosionParticlesPool, position);
        }

        public void PlaySmokeParticle(Vector3 position)
        {
            PlayParticleFromPool(smokeParticlesPool, position);
        }

        public void SpawnFloatingText(int amount, Vector3 position, float tweenTime = 0.6f)
        {
            // Formats the number first and passes it to the string overload, so both overloads
            // share the same pooling and tween path.
            string amountFormatted = Utils.FormatNumber((ulong)amount);
            SpawnFloatingText(amountFormatted, position, tweenTime);
        }

        public void SpawnFloatingText(string amount, Vector3 position, float tweenTime = 0.6f)
        {
            // If no object is free, nothing is spawned and no tween is added.
            GameObject floatingTextContainer = floatingTextsPool.GetFreeObject();
            if (floatingTextContainer != null)
            {
                floatingTextContainer.GetComponent<FloatingText>().Show(amount, position);
                floatingTextContainer.gameObject.SetActive(true);
                // The colour is reset to opaque white before tweening, because the previous use
                // ended with a fade to alpha 0.
                TweenManager.SetObjectColor(floatingTextContainer.transform, Color.white);
                
                Vector3 finalPosition = position;
                // The rise distance grows with the screen size delta, so the text travels further
                // on larger screens. It only moves upward from the spawn point.
                finalPosition.y += Utils.GetScreenSizeDelta().y * 100;
                // Clears any leftover tweens on a reused pooled object, so an old movement cannot
                // fight the new one.
                TweenManager.GetInstance().RemoveTweensFromTransform(floatingTextContainer.transform);
                TweenManager.GetInstance().AddTween(floatingTextContainer.transform, Tween.Type.Position, position, finalPosition, tweenTime,
                    Tween.InterpolationType.EaseTo, Tween.RepeatMode.Once, 0, OnFloatingTextAnimFinished);
                // Both timing arguments are half of tweenTime. With the default 0.6 each is 0.3,
                // so the fade to transparent covers the second half of the rise.
                TweenManager.GetInstance().AddColorTween(floatingTextContainer.transform, Color.white, new Color(1, 1, 1, 0), tweenTime / 2, tweenTime / 2, null);
            }
        }

        public void SpawnBouncyCoin(Vector3 position)
        {
            GameObject bouncyCoinContainer = bouncyCoinsPool.GetFreeObject();
            if (bouncyCoinContainer != null)
            {
                BouncyCoin coin = bouncyCoinContainer.GetComponent<BouncyCoin>();
                // The coin animation starts first, and only then is the coin moved to the spawn
                // position.
                coin.StartAnim();
                coin.transform.position = position;
            }
        }

        /// <summary>
        /// Called once the position tween ends. It deactivates the text so the pool can hand it out
        /// again, restores white for the next use and bounces the soft-currency counter.
        /// </summary>
        private void OnFloatingTextAnimFinished(Tween tween)
        {
            tween.target.gameObject.SetActive(false);
            TweenManager.SetObjectColor(tween.target, Color.white);
            GameController.GetInstance().hud.BounceMoney();
        }

        public void SpawnFloatingTextWithGem(int amount, Vector3 position, float tweenTime)
        {
            GameObject floatingTextContainer = floatingTextsPoolWithGem.GetFreeObject();
            if (floatingTextContainer != null)
            {
                floatingTextContainer.GetComponent<FloatingText>().Show(amount.ToString(), position);
                floatingTextContainer.gameObject.SetActive(true);
                TweenManager.SetObjectColor(floatingTextContainer.transform, Color.white);

                // Unlike the plain text, this one flies from the spawn point to the HUD
                // hard-currency counter, with EaseFrom interpolation.
                Vector3 finalPosition = GameController.GetInstance().hud.GetHardCurrencyCounterTransform().position;
                TweenManager.GetInstance().AddTween(floatingTextContainer.transform, Tween.Type.Position, position, finalPosition, tweenTime,
                    Tween.InterpolationType.EaseFrom, Tween.RepeatMode.Once, 0, OnFloatingTextWithGemAnimFinished);
                TweenManager.GetInstance().AddColorTween(floatingTextContainer.transform, Color.white, new Color(1, 1, 1, 0), tweenTime / 2, tweenTime / 2, null);
            }
        }

        /// <summary>
        /// Same cleanup as the plain text, but it bounces the hard-currency counter instead.
        /// </summary>
        private void OnFloatingTextWithGemAnimFinished(Tween tween)
        {
            tween.target.gameObject.SetActive(false);
            TweenManager.SetObjectColor(tween.target, Color.white);
            GameController.GetInstance().hud.BounceHardCurrency();
        }

        //******************************************  Utilities  ****************************************//

        public static void ShowParticle(ParticleSystem particle)
        {
            particle.gameObject.SetActive(true);
            // Stopping before Play restarts the effect from the beginning, even if it was still
            // running.
            particle.Stop();
            particle.Play();
        }

        public static void ShowParticle(ParticleSystem particle, Vector3 position)
        {
            particle.transform.position = position;
            ShowParticle(particle);
        }

        public static void HideParticle(ParticleSystem particle)
        {
            particle.gameObject.SetActive(false);
            particle.Stop();
        }
    }
}
