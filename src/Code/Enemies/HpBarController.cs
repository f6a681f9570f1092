/*
 * Shows an enemy's health as an image fill and, when a text field is set, as a percent label. Show
 * resets the bar to full, and UpdateBar sets the fill from current hp over max hp.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger.Enemies
{
    public class HpBarController : MonoBehaviour
    {
        [SerializeField] private Image imageHp = default;
        [SerializeField] private TextMeshProUGUI textHp = default;

        public void Show()
        {
            this.SetFill(1f);
            this.gameObject.SetActive(true);
        }

        public void UpdateBar(EnemyData enemyData)
        {
            this.SetFill(HInt.GetPercentage(enemyData.currentHp, enemyData.maxHp, 0.01f));
        }

        public void HideBar()
        {
            this.gameObject.SetActive(false);
        }

        private void SetFill(float value)
        {
            this.imageHp.fillAmount = value;
            if (this.textHp != null)
            {
                // The cast truncates, so a fill of 0.999 shows 99% HP.
                this.textHp.text = (int)(100 * value) + "% HP";
            }
        }
    }
}
