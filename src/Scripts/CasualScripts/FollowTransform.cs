/*
 * Each frame, copies the target's world position plus offset onto this object, and a null target
 * leaves it where it is.
 */
using UnityEngine;

namespace TankMerger
{
    public class FollowTransform : MonoBehaviour
    {
        public Transform target;
        public Vector3 offset = Vector3.zero;

        void Update()
        {
            if (target != null)
            {
                Vector3 pos = target.position + offset;
                transform.position = pos;
            }
        }
    }
}
