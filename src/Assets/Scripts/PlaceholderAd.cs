/*
 * Stands in for a real ad. Show reveals it with the close button hidden, and Update counts down
 * two seconds before showing the button. Close reports the result to AdManager by calling
 * SetAdState with true.
 */
using UnityEngine;

namespace TankMerger
{
    public class PlaceholderAd : MonoBehaviour
    {
        public GameObject closeButton;

        private float timer;

        private void Update()
        {
            // The countdown runs only while timer is positive. The button is shown on the frame
            // the timer first reaches zero, so it is activated once per Show.
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                    closeButton.SetActive(true);
            }
        }

        public void Show()
        {
            closeButton.SetActive(false);
            gameObject.SetActive(true);
            timer = 2f;
        }

        public void Close()
        {
            AdManager.GetInstance().SetAdState(true);
        }
    }
}
