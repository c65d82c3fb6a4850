/*
 * Handles the About menu buttons. Each button plays the info button sound when the lobby sound
 * object exists. The close button then closes the popup, and each other button opens an external
 * page with Application.OpenURL.
 */
using UnityEngine;
using Caltador.Lobby;

namespace Caltador.Popup
{
    public class MenuAboutPopup : PausePopup
    {
        public void OnClickContactSupport()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            // Facebook logins take the email from the Facebook profile, and other logins take it
            // from the account email.
            string email = string.Empty;
            if (Settings.IsFacebookUser == (int)JALNEDOR.AccountTables.LoginType.FB)
                email = Singleton<User>.Instance.fbUser.Value.email;
            else
                email = Singleton<User>.Instance.email.Value;

            // The support link carries the user ID as id and the chosen email as mail in its query
            // string, with the values inserted exactly as they are.
            string url = string.Format("{0}?id={1}&mail={2}", "http://www.game-support.example/contact_support.php", Singleton<User>.Instance.userID.Value, email);

            Application.OpenURL(url);
        }

        public void OnClickFBFanPage()
        {
            if(CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            Application.OpenURL("https://www.facebook.com/ExampleFanPage/");            
        }

        public void OnClickTerms()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            Application.OpenURL("http://www.game-support.example/terms_of_service.html");            
        }

        public void OnClickPrivacy()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            Application.OpenURL("http://www.game-support.example/privacy_policy.html");            
        }

        public void OnClickClose()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            Close();
        }
    }
}
