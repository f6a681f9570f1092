/*
 * Holds the money labels shared by popups and refreshes them from GameController. It is a
 * serializable plain class rather than a component, so Unity never calls its Update; the owning
 * popup must call it, as PopupBaseShop does on enable and every frame.
 */
using System;
using TMPro;
using UnityEngine;

namespace TankMerger
{
    [Serializable]
    public class PanelMoney
    {
        public TextMeshProUGUI textMoney;
        public TextMeshProUGUI textMoneyPerSec;
        public TextMeshProUGUI textHardCurrency;
        public GameObject objectIncomeMultiplier;
        public TextMeshProUGUI textMoneyMultiplier;

        public void Update()
        {
            textMoney.text = GameController.GetInstance().GetMoney().Repr();
            // GameController fills in the per-second text and the multiplier objects itself, since
            // it owns the income state.
            GameController.GetInstance().UpdateCoinsTexts(textMoneyPerSec, objectIncomeMultiplier, textMoneyMultiplier);
            textHardCurrency.text = GameController.GetInstance().GetMoneyHardString();
        }
    }
}
