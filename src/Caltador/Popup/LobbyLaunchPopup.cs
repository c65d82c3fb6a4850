/*
 * Shows a lobby notice popup whose background banner and action come from a LobbyPopupInfo. Init
 * labels the action button from clickDestType and loads the banner through DownloadManager's image
 * cache. OnClickGo later switches on the same clickDestType to jump into a slot, open the inbox,
 * open the shop or open a link, and then always closes the popup. Each destination clears
 * PopupManager's popup sequence before navigating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Caltador;
using Caltador.UI;
using Caltador.Model;
using Caltador.Net;
using JALNEDOR.UI;
using JALNEDOR.Popup;
using Caltador.Lobby;
using JALNEDOR.Sound;

namespace Caltador.Popup
{
    /// <summary>
    /// 로비에서 Launch 공지.
    /// </summary>
    public class LobbyLaunchPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        Image m_bgPopup;
        [SerializeField]
        Button m_btnClose;

        #region Change GoinGame Button
        [SerializeField]
        Text m_txtButton;

        [SerializeField]
        GameObject m_goNewGame;
        #endregion

        /// <summary>
        /// 팝업 정보.
        /// </summary>
        LobbyPopupInfo m_PopupInfo;

        /// <summary>
        /// Must run before OnClickGo, which reads the stored info.
        /// </summary>
        public void Init(LobbyPopupInfo popupInfo)
        {
            m_PopupInfo = popupInfo;

            // GoInGame 스핀 돌리는거 init
            m_goNewGame.gameObject.SetActive(false);
            UpdateButtonText(popupInfo.clickDestType);

            // 배너 다운로드
            var url = popupInfo.bgURL;
            GameObjectSingleton<DownloadManager>.Instance.WebDownloadImageInCache(url, x => {
                if (x != null) {
                    // The sprite covers the whole downloaded texture with a centered pivot; if the
                    // download yields null, the background image is left unchanged.
                    m_bgPopup.sprite = Sprite.Create(x, new Rect(0, 0, x.width, x.height), new Vector2(0.5f, 0.5f));
                    m_bgPopup.gameObject.SetActive(true);
                    m_bgPopup.SetNativeSize();
                }
            });
        }

        void UpdateButtonText(int clickType)
        {
            // A clickDestType outside these cases keeps the button's existing label, and OnClickGo
            // then only closes the popup.
            switch (clickType)
            {
                case (int)PopupDestType.NONE:
                    m_txtButton.text = "CLOSE";
                    break;
                case (int)PopupDestType.GOINGAME:
                    // Only the slot destination shows the new-game marker that Init hid.
                    m_goNewGame.gameObject.SetActive(true);
                    m_txtButton.text = "GO SPIN";
                    break;
                case (int)PopupDestType.GONOTE:
                    m_txtButton.text = "GO";
                    break;
                case (int)PopupDestType.GOBUYING:
                    m_txtButton.text = "BUY COINS";
                    break;
                case (int)PopupDestType.GOLINK:
                    m_txtButton.text = "GO";
                    break;
            }
        }

        public void OnClickGo()
        {
            switch (m_PopupInfo.clickDestType)
            {
                case (int)PopupDestType.NONE:
                    break;
                case (int)PopupDestType.GOINGAME:
                    GoInGame();
                    break;
                case (int)PopupDestType.GONOTE:
                    GoInBox();
                    break;
                case (int)PopupDestType.GOBUYING:
                    GoBuyCoins();
                    break;
                case (int)PopupDestType.GOLINK:
                    GoLinkURL();
                    break;
            }
            
            // Runs for every destination, including a GoInGame that returned early.
            Close();
        }
        
        void GoInGame() {
            // Clears the popup sequence even when MainView is missing or clickURL is not a number.
            GameObjectSingleton<PopupManager>.Instance.ClearSequence();

            UnityEngine.GameObject obj = UnityEngine.GameObject.Find("MainView");
            if (obj != null) {
                int gameType = 0;
                try {
                    // For this destination clickURL holds a slot game id as text, for example
                    // "12"; text that does not parse leaves the lobby untouched.
                    gameType = int.Parse(m_PopupInfo.clickURL);
                }
                catch (Exception) {
                    return;
                }

                var MyLobbyList = obj.GetComponent<LobbyContainerView>();
                // The location gives the lobby view, the row in its list and the position within
                // that row; an empty viewID means the slot has no place in the lobby, so nothing
                // happens.
                var loc = LobbyViewLocationManager.GetItemLocation(LobbyItemType.SLOT, gameType);
                if(!string.IsNullOrEmpty(loc.viewID)){
                    var view = MyLobbyList.lobbyViewController.GetLobbyView(loc.viewID) as LobbyListView;
                    // The view is shown and scrolled to the row before the row's item is fetched,
                    // and the slot is then opened through its own click handler.
                    MyLobbyList.lobbyViewController.GoTo(view , false);
                    view.listView.MoveTo(loc.listIndex);
                    var itemContainer = view.listView.GetItem(loc.listIndex).GetComponent<LobbyItemContainer>();
                    if (itemContainer != null) {
                        var item = itemContainer.GetItem (loc.subIndex);
                        if(item is LobbySlotItem){
                            var slotItem = item as LobbySlotItem;
                            slotItem.OnClickHandler();
                        }
                    }
                }
            }
        }

        void GoInBox() {
            UnityEngine.GameObject obj = UnityEngine.GameObject.FindWithTag("GNB_BOTTOM");
            if (obj != null) {
                // In the inbox, shop and link destinations the sequence is cleared only when the
                // target is available.
                GameObjectSingleton<PopupManager>.Instance.ClearSequence();

                LobbyBottomUI LobbyUI = obj.GetComponent<LobbyBottomUI>();
                LobbyUI.OnClickInbox();
            }
        }

        void GoBuyCoins() {
            UnityEngine.GameObject obj = UnityEngine.GameObject.FindWithTag("GNB_TOP");
            if (obj != null) {
                GameObjectSingleton<PopupManager>.Instance.ClearSequence();

                TopUI TopUI = obj.GetComponent<TopUI>();
                TopUI.OpenShop();
            }
        }

        void GoLinkURL() {
            if (!String.IsNullOrEmpty(m_PopupInfo.clickURL)) {
                GameObjectSingleton<PopupManager>.Instance.ClearSequence();

                Application.OpenURL(m_PopupInfo.clickURL);
            }
        }

        /// <summary>
        /// Waits delay whole seconds and then opens the slot the same way GoInGame does.
        /// </summary>
        IEnumerator DelaySlotExecute(int delay, LobbySlotItem slotItem) {
            yield return new WaitForSeconds(delay);
            slotItem.OnClickHandler();
        }
    }
}
