/*
 * Each frame, places this object at the world point under the target UI element, read as screen
 * pixels, plus offset.
 */
using UnityEngine;

namespace TankMerger
{
    public class FollowCanvasTransform : MonoBehaviour
    {
        public RectTransform target;
        public Vector3 offset = Vector3.zero;

        void Update()
        {
            if (target != null)
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(target.position) + offset;
                transform.position = pos;
            }
        }
    }
}
