/*
 * Runs the redeem-code popup. Each time it opens, it plays the popup sound and clears the code
 * field. The activate button checks the typed code against the redeemable-codes config. The popup
 * closes only when redemption succeeds, and the purchase feedback popup is shown with the result
 * either way.
 */
using HUF.Utils.Configs.API;
using TankMerger.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger 
{
    public class PopupRedeemCode : Popup
    {
        [SerializeField] private Button activateCodeButton;
        [SerializeField] private Text redeemCodeText;
        [SerializeField] private Button closeButton;
        [SerializeField] private RedeemableCodesConfig redeemableCodes;

        private void OnEnable()
        {
            base.OnEnable();
            AudioManager.GetInstance().PlaySound(AudioManager.Sfx.SushiPopup);
            redeemCodeText.text = "";
        }

        private void Awake()
        {
            activateCodeButton.onClick.AddListener(OnClickRedeemCode);
            closeButton.onClick.AddListener(CloseWindow);
        }

        private void CloseWindow()
        {
            PopupsManager.GetInstance().HidePopup(this);
        }

        private void OnClickRedeemCode()
        {
            // The config is read from HConfigs on every click, which replaces whatever was
            // assigned to the serialized field.
            redeemableCodes = HConfigs.GetConfig<RedeemableCodesConfig>();
            bool success = CodeRedeemer.RedeemCode(redeemCodeText.text, redeemableCodes);
            if(success)
            {
                PopupsManager.GetInstance().HidePopup(this);
            }
            PopupsManager.GetInstance().ShowPopupPurchaseFeedback(success);
        }
    }
}
