using Caltador.Popup;
using JALNEDOR.Popup;
using UnityEngine;

namespace Caltador.Lobby
{
    /// <summary>
    /// The lobby's buttons for the money popups the code opens from nowhere else: piggy bank,
    /// membership, deal and the payout shop (the coin shop has the top bar's button).
    /// </summary>
    public class LobbyShopMenu : MonoBehaviour
    {
        public void OnClickPiggyBank()
        {
            PopupManager.Instance.OpenCachedPopup<PiggyBankPopup>(DEF.CACHED_PIGGYBANK_POPUP_ID, x => x.Init(PausePopupType.INGAME));
        }

        public void OnClickMembership()
        {
            PopupManager.Instance.OpenCachedPopup<MembershipPopup>(DEF.CACHED_MEMBERSHIP_POPUP_ID, x => x.Init());
        }

        public void OnClickDeal()
        {
            PopupManager.Instance.OpenCachedPopup<DealPopup>(DEF.CACHED_DEAL_POPUP_ID, x => x.Init(PausePopupType.INGAME));
        }

        public void OnClickPayoutShop()
        {
            PopupManager.Instance.OpenCachedPopup<ShopPopup>(DEF.CACHED_SHOP_POPUP_ID, x => x.Init());
        }
    }
}
