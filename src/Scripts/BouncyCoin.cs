/*
 * Flings a coin in a straight line: StartAnim resets its look and picks a random direction and
 * speed, and Update then moves it each frame, scaled per axis by Utils.GetScreenSizeDelta.
 */
using DG.Tweening;
using UnityEngine;

namespace TankMerger
{
    public class BouncyCoin : MonoBehaviour
    {
        public float vel = 1000f;
        public float animSpeed = 1f;
        Vector2 dir = Vector2.zero;
        private float currentVel = 0;

        private Vector2 screenSizeDelta = Vector2.zero;

        void Update()
        {
            Vector3 pos = transform.position;

            pos.x += dir.x * currentVel * screenSizeDelta.x * Time.deltaTime * animSpeed;
            pos.y += dir.y * currentVel * screenSizeDelta.y * Time.deltaTime * animSpeed;

            transform.position = pos;
        }

        public void StartAnim()
        {
            TweenManager.SetObjectColor(transform, Color.white);
            transform.localScale = Vector3.one;

            screenSizeDelta = Utils.GetScreenSizeDelta(false);

            // x stays between 0.5 and 1, so the coin always heads right and mostly up, and a vel
            // of 1000 gives a speed of 750 to 1250.
            dir = new Vector2(Random.Range(0.5f, 1f), Random.Range(-0.25f, 3f));
            dir.Normalize();

            currentVel = Random.Range(vel * 0.75f, vel * 1.25f);
        }
    }
}
