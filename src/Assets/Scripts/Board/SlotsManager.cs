/*
 * Builds the board's slots in Awake by instantiating one slot prefab for each slot the economy
 * allows at the highest level, then collects them as children and starts with none active.
 * SetSlotsActive shows the first N slots in array order and picks a target grid scale from
 * scalePerSlotsEnabled, and Update eases the transform toward that scale. The other methods scan
 * the slots array in child order to count, find or pick slots, items, boxes and coin bags. The
 * free-slot and position queries consider only active slots, while most item queries scan every
 * slot. A static instance set in Awake gives other code access, and full-screen popup events hide
 * and show the slot images.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    public class SlotsManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so if more than one SlotsManager wakes, the last one replaces the
        /// earlier ones.
        /// </summary>
        private static SlotsManager instance;
        public GameObject slotPrefab;

        /// <summary>
        /// Indexed by the active slot count, and counts past the end use the last entry. It must
        /// hold at least one value, or UpdateGridTargetScale indexes out of range.
        /// </summary>
        public float[] scalePerSlotsEnabled;
        /// <summary>
        /// gridScale is the scale applied each frame, and it moves toward targetScale.
        /// </summary>
        float gridScale = 1;
        float targetScale = 1;

        Slot[] slots;
        public Transform dynamicContainer;

        private int slotsActive;

        /// <summary>
        /// Inspector toggle that reapplies the current slot count once, recomputing the target
        /// scale.
        /// </summary>
        public bool debugResetScale;

        public static SlotsManager GetInstance()
        {
            return instance;
        }

        void Awake()
        {
            instance = this;

            PopupsManager.OnFullScreenPopupShown += HideSlotImages;
            PopupsManager.OnFullScreenPopupHidden += ShowSlotImages;

            // Creates as many slots as the highest level allows, so SetSlotsActive can later only
            // show or hide slots from this fixed set.
            int initialSlotsNumber = EconomyManager.GetInstance().GetSlotsAvailableForLevel(EconomyManager.GetInstance().GetMaxLevel());
            for (int i = 0; i < initialSlotsNumber; i++)
            {
                // Parented to this transform so that GetComponentsInChildren below finds them and
                // the grid scale applies to them.
                Instantiate(slotPrefab, Vector3.zero, Quaternion.identity, transform);
            }

            // The order of this array sets which slots SetSlotsActive shows first and the order of
            // every scan below. Any Slot already under this transform is collected too.
            slots = GetComponentsInChildren<Slot>();
            // Hides every slot until a count is set, and sets targetScale to the first entry.
            SetSlotsActive(0);
        }

        private void ShowSlotImages()
        {
            foreach (var item in slots)
            {
                item.GetImage().enabled = true;
            }
        }

        private void HideSlotImages()
        {
            foreach (var item in slots)
            {
                item.GetImage().enabled = false;
            }
        }

        void Start()
        {
            UpdateGridTargetScale();
            // Snaps straight to the target so the grid doesn't animate on its first frame.
            gridScale = targetScale;

            this.transform.localScale = new Vector3(gridScale, gridScale, gridScale);
        }

        void Update()
        {
            // For example, easing from 1 to 0.8 takes 0.2 seconds.
            gridScale = Mathf.MoveTowards(gridScale, targetScale, Time.deltaTime); // 1u / sec

            this.transform.localScale = new Vector3(gridScale, gridScale, gridScale);

            if (debugResetScale)
            {
                // Cleared first so the reset runs only once per toggle.
                debugResetScale = false;
                SetSlotsActive(slotsActive);
            }
        }

        public void SetSlotsActive(int number)
        {
            // Stored before UpdateGridTargetScale because that method reads slotsActive.
            slotsActive = number;
            UpdateGridTargetScale();
            for (int i = 0; i < slots.Length; i++)
            {
                // A number of 0 or less hides all slots, and a number at or above the slot count
                // shows all of them.
                slots[i].gameObject.SetActive(i < number);
            }
        }

        private void UpdateGridTargetScale()
        {
            // For example, with 4 entries and 6 active slots, index 3 is used.
            if (slotsActive >= scalePerSlotsEnabled.Length)
            {
                targetScale = scalePerSlotsEnabled[scalePerSlotsEnabled.Length - 1];
            }
            else
            {
                targetScale = scalePerSlotsEnabled[slotsActive];
            }
        }

        public int GetActiveSlotsNum()
        {
            return slotsActive;
        }

        /// <summary>
        /// Counts occupied slots whether they are active or not.
        /// </summary>
        public int GetUsedSlotsNum()
        {
            int num = 0;

            for (int i = 0; i < slots.Length; i++)
            {
                if (!slots[i].IsFree())
                {
                    num++;
                }
            }

            return num;
        }

        public bool HasFreeSlot()
        {
            List<Slot> freeSlots = GetFreeSlots();

            return freeSlots.Count > 0;
        }

        /// <summary>
        /// In random mode, returns a uniformly chosen free active slot. Otherwise it returns the
        /// first free active slot in array order. Either way it returns null when none is free.
        /// </summary>
        public Slot GetFreeSlot(bool random = true)
        {
            List<Slot> freeSlots = GetFreeSlots();

            if (random)
            {
                if (freeSlots.Count < 1)
                {
                    return null;
                }

                // The integer Random.Range excludes the upper bound, so the index always stays
                // within the list.
                return freeSlots[Random.Range(0, freeSlots.Count)];
            }
            else
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    if (slots[i].IsFree() && slots[i].gameObject.activeSelf)
                    {
                        return slots[i];
                    }
                }
            }

            return null;
        }

        public List<Slot> GetFreeSlots()
        {
            List<Slot> freeSlots = new List<Slot>();
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].IsFree() && slots[i].gameObject.activeSelf)
                {
                    freeSlots.Add(slots[i]);
                }
            }

            return freeSlots;
        }

        public Slot[] GetSlots()
        {
            return slots;
        }

        public Transform GetDynamicContainer()
        {
            return dynamicContainer;
        }

        /// <summary>
        /// Returns the first active slot in array order whose rect contains the point, or null. The
        /// Vector3 becomes a Vector2, so z is ignored, and the overload without a camera is used.
        /// </summary>
        public Slot GetSlotFromPosition(Vector3 position)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].gameObject.activeSelf && RectTransformUtility.RectangleContainsScreenPoint(slots[i].GetComponent<RectTransform>(), position))
                {
                    return slots[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Compares world positions of active slots only. Because the comparison is strict, a tie
        /// keeps the earlier slot, and null is returned when no slot is active.
        /// </summary>
        public Slot GetClosestSlot(Vector3 position)
        {
            float slotComparedDistance = Mathf.Infinity;
            Slot closestSlot = null;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].gameObject.activeSelf)
                {
                    float slotCurrentDistance = Vector3.Distance(position, slots[i].transform.position);
                    if (slotCurrentDistance < slotComparedDistance)
                    {
                        slotComparedDistance = slotCurrentDistance;
                        closestSlot = slots[i];
                    }
                }
            }
            return closestSlot;
        }

        public void DisableAllHighlights()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].SetHighlight(false);
            }
        }

        /// <summary>
        /// When tier is below 0, empty slots follow marked. When tier is 0 or above, empty slots
        /// are unmarked. A slot holding an item that isn't being dragged is marked exactly when
        /// that item's tier equals tier, whatever marked is. A slot whose item is being dragged is
        /// treated like an empty slot. For example, SetSlotsMarked(true, 2) marks only the slots
        /// holding tier-2 items.
        /// </summary>
        public void SetSlotsMarked(bool marked, int tier = -1)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                bool markedSlot = tier < 0 && marked;

                MergeItem mergeItemOnSlot = slots[i].GetMergeItem();
                if (mergeItemOnSlot != null && !mergeItemOnSlot.IsDragged())
                {
                    markedSlot = mergeItemOnSlot.GetTier() == tier;
                }

                slots[i].SetMarked(markedSlot);
            }
        }

        public int GetBoxesNum()
        {
            int num = 0;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetItemBox() != null)
                {
                    num++;
                }
            }

            return num;
        }

        public List<ItemBox> GetItemBoxes()
        {
            List<ItemBox> itemBoxes = new List<ItemBox>();

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetItemBox() != null)
                {
                    itemBoxes.Add(slots[i].GetItemBox());
                }
            }

            return itemBoxes;
        }

        public int GetItemsNum()
        {
            int num = 0;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetMergeItem() != null)
                {
                    num++;
                }
            }

            return num;
        }

        public int GetItemsNum(int tier)
        {
            int num = 0;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetMergeItem() != null && slots[i].GetMergeItem().GetTier() == tier)
                {
                    num++;
                }
            }

            return num;
        }

        public List<MergeItem> GetMergeItems()
        {
            List<MergeItem> mergeItems = new List<MergeItem>();

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetMergeItem() != null)
                {
                    mergeItems.Add(slots[i].GetMergeItem());
                }
            }

            return mergeItems;
        }

        /// <summary>
        /// Returns 0 for an empty board, which can't be told apart from a board whose highest tier
        /// is 0.
        /// </summary>
        public int GetMaxItemTier()
        {
            int maxTier = 0;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetMergeItem() != null)
                {
                    int tier = slots[i].GetMergeItem().GetTier();
                    if (tier > maxTier)
                    {
                        maxTier = tier;
                    }
                }
            }

            return maxTier;
        }

        public MergeItem GetHighestItem()
        {
            // Starting at -1 lets an item of any tier at 0 or above qualify. Equal tiers keep the
            // first slot's item, and the method returns null when no slot holds an item.
            int tier = -1;
            MergeItem highestItem = null;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetMergeItem() != null)
                {
                    int tempTier = slots[i].GetMergeItem().GetTier();
                    if (tempTier > tier)
                    {
                        tier = tempTier;
                        highestItem = slots[i].GetMergeItem();
                    }
                }
            }

            return highestItem;
        }

        /// <summary>
        /// Scans every slot the same way as GetHighestItem and returns the first item of the
        /// highest tier, or null.
        /// </summary>
        public MergeItem GetHighestItemThatsNotOnBelt()
        {
            int tier = -1;
            MergeItem highestItem = null;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetMergeItem() != null)
                {
                    int tempTier = slots[i].GetMergeItem().GetTier();
                    if (tempTier > tier)
                    {
                        tier = tempTier;
                        highestItem = slots[i].GetMergeItem();
                    }
                }
            }

            return highestItem;
        }

        /// <summary>
        /// Returns a new list holding the first same-tier pair in slot order, whose first item is
        /// not at max tier, or null if there is none. Inactive slots are scanned too.
        /// </summary>
        public List<MergeItem> GetMergableItemsPair()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                MergeItem mergeItem1 = slots[i].GetMergeItem();
                if (mergeItem1 == null || mergeItem1.IsMaxTier())
                {
                    continue;
                }

                for (int j = i + 1; j < slots.Length; j++)
                {
                    MergeItem mergeItem2 = slots[j].GetMergeItem();
                    if (mergeItem2 == null)
                    {
                        continue;
                    }

                    if (mergeItem2.GetTier() == mergeItem1.GetTier())
                    {
                        List<MergeItem> pair = new List<MergeItem>();
                        pair.Add(mergeItem1);
                        pair.Add(mergeItem2);
                        return pair;
                    }
                }
            }

            return null;
        }

        public ItemBox GetFirstBox()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                ItemBox itemBox = slots[i].GetItemBox();
                if (itemBox != null)
                {
                    return itemBox;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false as soon as an active slot is empty, or as soon as an active slot's item
        /// has a same-tier item in a later slot; it returns true otherwise. For example, active
        /// tiers [1,2,1] give false at the pair (0,2), while [1,2,3] give true. The inner scan
        /// doesn't check whether the later slots are active.
        /// </summary>
        public bool IsPlayerStuck()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (!slots[i].gameObject.activeSelf)
                {
                    continue;
                }

                MergeItem mergeItem1 = slots[i].GetMergeItem();
                if (mergeItem1 == null)
                {
                    return false;
                }

                for (int j = i + 1; j < slots.Length; j++)
                {
                    MergeItem mergeItem2 = slots[j].GetMergeItem();
                    if (mergeItem2 == null)
                    {
                        continue;
                    }

                    if (mergeItem2.GetTier() == mergeItem1.GetTier())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public List<MergeItem> GetItemsOnBoard()
        {
            List<MergeItem> items = new List<MergeItem>();

            for (int i = 0; i < slots.Length; i++)
            {
                MergeItem mergeItem = slots[i].GetMergeItem();
                if (mergeItem != null)
                {
                    items.Add(mergeItem);
                }
            }

            return items;
        }

        /// <summary>
        /// Returns the target scale, not the scale currently being animated.
        /// </summary>
        internal float GetScalePerSlot()
        {
            return targetScale;
        }

        // reduce list size to given count, removing lowest tier items first
        public List<MergeItem> GetItemsOnBoardBest(int count)
        {
            List<MergeItem> items = GetItemsOnBoard();

            // Each pass removes the first lowest-tier item found, because the comparison is
            // strict. For example, tiers [3,1,2,1] with count 2 lose both tier-1 items and leave
            // [3,2]. A count of 0 or less empties the list.
            while (items.Count > count)
            {
                MergeItem minItem = null;

                for (int i = 0; i < items.Count; i++)
                {
                    if (minItem == null || items[i].GetTier() < minItem.GetTier())
                    {
                        minItem = items[i];
                    }
                }

                items.Remove(minItem);
            }

            return items;
        }

        /// <summary>
        /// Counts slots holding a coin bag, including inactive ones.
        /// </summary>
        public int GetCoinBagsNumber()
        {
            int num = 0;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetCoinBag() != null)
                {
                    num++;
                }
            }

            return num;
        }
    }
}
