/*
 * Stores per-prop values set by other code: whether the prop is on the road, whether it can fall,
 * and the sprite to show once it has fallen; it acts on none of them itself.
 */
using System;
using UnityEngine;

namespace TankMerger
{
    [Serializable]
    public class BackgroundProp : MonoBehaviour
    {
        private bool onRoad;
        private bool canFall;
        private Sprite fallenSprite;

        public bool IsOnRoad()
        {
            return onRoad;
        }

        public void SetAsOnRoad(bool onRoad)
        {
            this.onRoad = onRoad;
        }

        internal void SetFallable(bool canFall)
        {
            this.canFall = canFall;
        }

        public bool CanFall()
        {
            return canFall;
        }

        internal void SetFallenSprite(Sprite fallenSprite)
        {
            this.fallenSprite = fallenSprite;
        }

        public Sprite GetFallenSprite()
        {
            return fallenSprite;
        }
    }
}
