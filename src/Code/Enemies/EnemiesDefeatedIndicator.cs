/*
 * Shows enemy progress as "defeated/total". Defeated is clamped to total, so 7 of 5 is shown as
 * "5/5".
 */
using TMPro;
using UnityEngine;

namespace TankMerger.Enemies
{
    public class EnemiesDefeatedIndicator : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textfield = default;

        public void SetEnemiesDefeated(int defeated, int total)
        {
            if (defeated > total)
            {
                defeated = total;
            }

            textfield.text = $"{defeated}/{total}";
        }
    }
}
