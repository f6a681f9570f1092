/*
 * On opening, plays a sound and shows the "more grid slots" and "more belt slots" texts only when
 * the current level raises those counts over the previous level. For example, 12 grid slots at
 * level 5 against 12 at level 4 gives a difference of 0, so the grid text hides.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger
{
    public class PopupLevelUp : Popup
    {
        public Text textMoreGridSlots;
        public Text textMoreBeltSlots;

        private void OnEnable()
        {
            base.OnEnable();

            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup, 1f);

            int level = GameController.GetInstance().GetLevel();
            int gridSlotsForLevel = EconomyManager.GetInstance().GetSlotsAvailableForLevel(level) - EconomyManager.GetInstance().GetSlotsAvailableForLevel(level - 1);
            int beltSlotsForLevel = EconomyManager.GetInstance().GetBeltSlotsAvailableForLevel(level) - EconomyManager.GetInstance().GetBeltSlotsAvailableForLevel(level - 1);

            textMoreGridSlots.gameObject.SetActive(gridSlotsForLevel > 0);
            textMoreBeltSlots.gameObject.SetActive(beltSlotsForLevel > 0);
        }
    }
}
