/*
 * Keeps this object's active UI children in sibling order by vertical position, so higher ones are
 * drawn later, over lower ones. It caches up to 99 active RectTransform children and rebuilds the
 * cache only when the child count changes. All work is skipped while a popup is visible.
 */
using UnityEngine;

namespace TankMerger
{
    // This script is for sorting canvas objects based on their Y position

    public class YSort : MonoBehaviour
    {
        private RectTransform[] kids = new RectTransform[MAX_KIDS];
        /// <summary>
        /// Starts at −1 so the first Update always builds the cache.
        /// </summary>
        private int lastKidsCount = -1;
        private const int MAX_KIDS = 100;
        private int kidsCount;

        void Update()
        {
            if (PopupsManager.GetInstance().IsAnyPopupVisible())
            {
                return;
            }

            int currKidsCount = transform.childCount;

            // Only a change in child count triggers a rebuild. Toggling a child's activity without
            // adding or removing one leaves the cache unchanged.
            if (currKidsCount != lastKidsCount)
            {
                lastKidsCount = currKidsCount;
                UpdateActiveChildren();
            }

            for (int i = 0; i < kidsCount; ++i)
            {
                for (int j = 0; j < kidsCount - i - 1; ++j)
                {
                    // Bubble sort that swaps both the array entries and the sibling indexes,
                    // keeping the array in sibling order. The object with the greater y ends up
                    // with the larger sibling index.
                    if (GetObjectYPos(kids[j]) > GetObjectYPos(kids[j + 1]))
                    {
                        int index = kids[j].GetSiblingIndex();
                        kids[j].SetSiblingIndex(kids[j + 1].GetSiblingIndex());
                        kids[j + 1].SetSiblingIndex(index);
                        RectTransform kid = kids[j];
                        kids[j] = kids[j + 1];
                        kids[j + 1] = kid;
                    }
                }
            }
        }

        private float GetObjectYPos(RectTransform obj)
        {
            return obj.localPosition.y + (obj.sizeDelta.y * 0.5f);
        }

        private void UpdateActiveChildren()
        {
            kidsCount = 0;

            int count = transform.childCount;

            for (int i = 0; i < count; ++i)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    RectTransform comp = transform.GetChild(i).GetComponent<RectTransform>();
                    if (comp != null)
                    {
                        kids[kidsCount] = comp;
                        ++kidsCount;
                    }
                }

                // Stops at 99 entries, one fewer than the array holds; any further children are
                // left unsorted.
                if (kidsCount >= MAX_KIDS - 1)
                {
                    break;
                }
            }
        }
    }
}
