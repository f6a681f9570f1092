/*
 * Moves and scales a table transform between a default pose and a boss-fight pose by tweening both
 * position and scale. Start snaps it to the default pose.
 */
using UnityEngine;

namespace TankMerger
{
    public class GameTableController : MonoBehaviour
    {
        public Transform positionDefault;
        public Transform positionBossFight;
        public float defaultScale = 0.9f;
        public float bossFightScale = 0.7f;

        bool bossMode = false;
    
        void Start()
        {
            transform.localScale = Vector3.one * defaultScale;
            transform.position = positionDefault.position;
        }
    
        /// <summary>
        /// Returns early when the mode is unchanged. Otherwise it clears running tweens and tweens
        /// from boss to default, swapping both pairs when entering boss mode.
        /// </summary>
        public void SetBossMode(bool value, float tweenTime = 1f)
        {
            if (bossMode == value)
            {
                return;
            }
            
            bossMode = value;
            TweenManager.GetInstance().RemoveTweensFromTransform(transform);
            Vector3 from = positionBossFight.position;
            Vector3 to = positionDefault.position;
            Vector3 fromScale = Vector3.one * bossFightScale;
            Vector3 toScale = Vector3.one * defaultScale;
            if (bossMode)
            {
                Utils.Swap(ref from, ref to);
                Utils.Swap(ref fromScale, ref toScale);
            }
            TweenManager.GetInstance().AddTween(transform, Tween.Type.Position, from, to, tweenTime);
            TweenManager.GetInstance().AddTween(transform, Tween.Type.Scale, fromScale, toScale, tweenTime);
        }
    }
}
