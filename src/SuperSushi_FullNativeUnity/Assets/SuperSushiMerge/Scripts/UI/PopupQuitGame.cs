/*
 * Popup whose quit handler closes the application through Application.Quit.
 */
using UnityEngine;

namespace TankMerger
{
    public class PopupQuitGame : Popup
    {
        public void OnClickQuit()
        {
            Application.Quit();
        }
    }
}
