/*
 * Draws a celebrity slot in one of two states. The inhabited state swaps the face layers and shows
 * the name. The empty state shows a placeholder frame and hides the name behind placeholder text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class CelebrityPortrait : MonoBehaviour
    {
        [SerializeField]
        private Image body;

        [SerializeField]
        private Image eyes;

        [SerializeField]
        private Image mouth;

        [SerializeField]
        private Image emptyFrame;

        [SerializeField]
        private Image inhabitedFrame;

        [SerializeField]
        private TextMeshProUGUI celebrityName;

        public void InitializeInhabited(MissionsManager.CustomerDesc description, MissionsManager.CustomerImageSet images)
        {
            // The two frames are toggled opposite to each other, so exactly one of them is visible
            // after either initializer.
            emptyFrame.gameObject.SetActive(false);
            inhabitedFrame.gameObject.SetActive(true);
            // Each face part gets its own sprite layer, so any combination of body, eyes and mouth
            // from the image set can be shown.
            body.sprite = images.spriteBody;
            mouth.sprite = images.spriteMouth;
            eyes.sprite = images.spriteEyes;
            celebrityName.text = description.name;
        }

        public void InitializeEmpty()
        {
            emptyFrame.gameObject.SetActive(true);
            inhabitedFrame.gameObject.SetActive(false);
            celebrityName.text = "???";
        }
    }
}
