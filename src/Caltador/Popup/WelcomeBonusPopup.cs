using Caltador.Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup
{
    /// <summary>
    /// Greets a new player (User.isNewUser) with the coins the new account starts with.
    /// </summary>
    public class WelcomeBonusPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        Text m_txtCoin;

        public override void Init()
        {
            m_txtCoin.text = Singleton<User>.Instance.coin.Value.ToString("#,#0");
        }

        public void OnClickCollect()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonCollectSFX();
            }
            Close();
        }
    }
}
