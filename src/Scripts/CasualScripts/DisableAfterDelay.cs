/*
 * Deactivates its GameObject delay seconds after each enable, and a delay of 0 or less never
 * deactivates it.
 */
using UnityEngine;

namespace TankMerger
{
    public class DisableAfterDelay : MonoBehaviour
    {
        public float delay = 5;
        private float timer;

        private void OnEnable()
        {
            timer = delay;
        }

        void Update()
        {
            if(timer > 0)
            {
                timer -= Time.deltaTime;

                if(timer <= 0)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
