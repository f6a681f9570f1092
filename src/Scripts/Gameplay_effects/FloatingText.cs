/*
 * Component that sets a TextMeshPro label's text and moves its own transform to the given world
 * position.
 */
using TMPro;
using UnityEngine;

namespace TankMerger
{
    public class FloatingText : MonoBehaviour
    {
        public TextMeshProUGUI text;

        public void Show(string textToDisplay, Vector3 position)
        {
            text.text = textToDisplay;
            transform.position = position;
        }

    }
}
