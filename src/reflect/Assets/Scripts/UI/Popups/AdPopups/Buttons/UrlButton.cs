/*
 * Opens the URL set in the inspector when the Button on the same object is clicked. Subclasses add
 * their own listeners to the button field after base Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TankMerger.UI {
    [RequireComponent( typeof( Button ) )]
    public class UrlButton : MonoBehaviour {
        [SerializeField] private string url;

        protected Button button;

        protected virtual void Awake() {
            button = gameObject.GetComponent<Button>();
            button.onClick.AddListener( OpenUrl );
        }

        private void OpenUrl() {
            Application.OpenURL( url );
        }

        private void OnDestroy() {
            // Also removes the listeners that subclasses or other scripts added.
            button.onClick.RemoveAllListeners();
        }
    }
}
