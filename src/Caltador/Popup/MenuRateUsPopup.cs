/*
 * Handles the rate prompt buttons, each of which plays the info button sound when the lobby sound
 * object exists. Rate opens the store page from Utils.GetAppStoreURL and then closes; Later and
 * Close only close.
 */
using UnityEngine;
using Caltador.Lobby;
using Caltador.Util;

namespace Caltador.Popup
{
    public class MenuRateUsPopup : PausePopup
    {
        #region public method
        public void OnClickRateUS()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }

            var url = Utils.GetAppStoreURL();

            // A null or empty store URL opens nothing, but the popup still closes below.
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }

            Close();
        }

        public void OnClickLater()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }

            Close();
        }

        public void OnClickNo()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
        }

        public void OnClickClose()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }

            Close();
        }
        #endregion
    }
}
