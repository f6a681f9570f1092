/*
 * A board cell that holds at most one Slotable, parents it under itemContainer and keeps a two-way
 * link through the item's parent slot. Typed getters let save code and collision checks ask what
 * the cell holds, and ClearItem destroys the held object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class Slot : MonoBehaviour
    {
        public Color highlightedColor;
        public GameObject markObject;
        public Transform itemContainer;
        public GameObject imageArrow;
        public Sprite partySprite;

        private Slotable item;
        private Image image;
        private Sprite defaultSprite;

        private void Awake()
        {
            // Caches the first Image in this object or its children, including inactive ones,
            // along with its starting sprite.
            image = GetComponentInChildren<Image>(true);
            defaultSprite = image.sprite;
            imageArrow.SetActive(false);
        }

        /// <summary>
        /// Detaches any different previous item, then pulls newItem out of whatever slot held it
        /// before reparenting it here at unit scale and zero offset. Passing null just empties the
        /// cell without destroying the old item.
        /// </summary>
        public void SetItem(Slotable newItem)
        {
            if (item != null && item != newItem)
            {
                item.SetParentSlot(null);
            }

            item = newItem;

            if (item != null)
            {
                item.FreeFromParentSlot();
                // Needed when newItem already belonged to this slot: FreeFromParentSlot then calls
                // SetItem(null) on this slot, which sets item to null, and this line restores it.
                item = newItem;
                
                item.transform.SetParent(itemContainer);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;


                item.SetParentSlot(this);
            }
        }

        public void ClearItem()
        {
            if (item != null)
            {
                // Destroys the held item's GameObject, unlike SetItem(null), which only detaches
                // it.
                Destroy(item.gameObject);
                item = null;
            }
        }

        public MergeItem GetMergeItem()
        {
            if (item == null)
            {
                return null;
            }

            // Returns null when the held item is another Slotable type; the other two getters
            // behave the same way.
            return item as MergeItem;
        }

        public ItemBox GetItemBox()
        {
            if (item == null)
            {
                return null;
            }

            return item as ItemBox;
        }

        public ItemCoinBag GetCoinBag()
        {
            if (item == null)
            {
                return null;
            }

            return item as ItemCoinBag;
        }

        public bool IsFree()
        {
            return item == null;
        }

        public void SetHighlight(bool value)
        {
            image.color = value ? highlightedColor : Color.white;
        }

        public void SetMarked(bool value)
        {
            if (markObject != null)
            {
                markObject.SetActive(value);
            }
        }

        public Image GetImage()
        {
            return image;
        }
    }
}
