/*
 * Holds a placed item's back-reference to its Slot; FreeFromParentSlot empties that slot and
 * clears the link.
 */
using UnityEngine;

namespace TankMerger
{
    public class Slotable : MonoBehaviour
    {
        protected Slot parentSlot;

        public void SetParentSlot(Slot slot)
        {
            parentSlot = slot;
        }

        public void FreeFromParentSlot()
        {
            if (parentSlot != null)
            {
                parentSlot.SetItem(null);
                parentSlot = null;
            }
        }
    }
}
