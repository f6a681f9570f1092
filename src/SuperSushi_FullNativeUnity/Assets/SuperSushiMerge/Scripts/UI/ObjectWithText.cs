/*
 * Lets other code replace the label shown on this object.
 */
using TMPro;
using UnityEngine;

namespace TankMerger
{
    public class ObjectWithText : MonoBehaviour
    {
        public TextMeshProUGUI text;

        public void SetText(string value)
        {
            text.text = value;
        }
    }
}
