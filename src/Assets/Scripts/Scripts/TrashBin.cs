/*
 * Drop target for discarding dragged items: IsPointOver tests a screen point against dropArea, and
 * SetMarked shows or hides the highlight object.
 */
using UnityEngine;

namespace TankMerger
{
    public class TrashBin : MonoBehaviour
    {
        public GameObject objectHighlight;
        public RectTransform dropArea;

        private bool marked;

        public bool IsPointOver(Vector2 point)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(dropArea, point);
        }

        public void SetVisible(bool value)
        {
            gameObject.SetActive(value);
        }

        public void SetMarked(bool value)
        {
            marked = value;
            objectHighlight.gameObject.SetActive(marked);
        }
    }
}
