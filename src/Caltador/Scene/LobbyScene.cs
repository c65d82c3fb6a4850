using System.Collections;
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using Caltador.Gacha;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Net;
using Caltador.Popup;
using Caltador.Slot;
using Caltador.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Scene
{
    /// <summary>
    /// The lobby: takes the model the lobby loading scene made (the first parameter), puts up the
    /// top and bottom bars, fills the views, goes back to the tile the player left from, and shows
    /// the welcome bonus, the launch notices after a login and the broadcast ticker.
    /// </summary>
    public class LobbyScene : Scene
    {
        /// <summary>
        /// Seconds between two asks for the broadcast list.
        /// </summary>
        const float BROADCAST_INTERVAL = 10f;

        RectTransform m_Root;
        LobbyViewController m_LobbyViewController;
        BroadcastPopup m_BroadcastPopup;

        public CaltadorLobbyModel model { get; private set; }
        public TopUI topUI { get; private set; }
        public LobbyBottomUI bottomUI { get; private set; }

        public LobbyViewController lobbyViewController
        {
            get { return m_LobbyViewController; }
        }

        protected override void Awake()
        {
            base.Awake();

            m_Root = GetComponent<RectTransform>();
            m_LobbyViewController = GetComponentInChildren<LobbyViewController>(true);
            m_BroadcastPopup = GetComponentInChildren<BroadcastPopup>(true);
        }

        protected override void OnEnterScene()
        {
            base.OnEnterScene();

            // Without a model (the scene was loaded by itself) the lobby loading scene makes one.
            if (parameters == null || parameters.Length == 0 || !(parameters[0] is CaltadorLobbyModel))
            {
                Load(Constants.SCENE_LOBBY_LOADING);
                return;
            }
            model = (CaltadorLobbyModel)parameters[0];

            CachedLobbyPopups();

            topUI = TopUI.New(m_Root, SlotOrientationType.LANDSCAPE);
            topUI.SetViewMode(true);
            bottomUI = LobbyBottomUI.New(m_Root);

            m_LobbyViewController.Init(model);
            NameSlotItems();
            RestoreLocation();

            if (Singleton<User>.Instance.isNewUser)
            {
                PopupManager.Instance.SequenceOpenCachedPopup<WelcomeBonusPopup>(DEF.CACHED_WELCOME_BONUS_POPUP_ID, (popup) =>
                {
                    popup.Init();
                });
            }
            // The launch notices come with the login; a return from a slot or the gacha shows them no more.
            if (prevSceneName == Constants.SCENE_LOGIN)
            {
                OpenLaunchPopups();
            }
            StartCoroutine(BroadcastCoroutine());
        }

        /// <summary>
        /// Asks for the latest big wins on entry and then every BROADCAST_INTERVAL seconds: the first
        /// list starts the ticker, later lists are added to it.
        /// </summary>
        IEnumerator BroadcastCoroutine()
        {
            bool started = false;
            while (true)
            {
                CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeBroadcastListApi(new List<string> { "broad_list" }, new BroadListReqData()), resp =>
                {
                    BroadcastList list = (resp.isSuccess && resp.json != null) ? BroadcastList.ParseData(resp.json) : null;
                    if (list == null)
                    {
                        return;
                    }
                    if (started)
                    {
                        m_BroadcastPopup.Renewal(list.broadcastItemInfos);
                    }
                    else
                    {
                        started = true;
                        m_BroadcastPopup.Init(list.broadcastItemInfos);
                    }
                });
                yield return new WaitForSeconds(BROADCAST_INTERVAL);
            }
        }

        /// <summary>
        /// While a popup the lobby opened is up, the bars and the views take no clicks.
        /// </summary>
        public void LockButtons(bool value)
        {
            topUI.SetInteractable(!value);
            bottomUI.SetInteractable(!value);
            m_LobbyViewController.SetInteractable(!value);
        }

        /// <summary>
        /// The button of each tile is named after its slot or prize machine, so that tiles can be
        /// told apart (and pressed) by name.
        /// </summary>
        void NameSlotItems()
        {
            foreach (LobbyDownloadItem item in m_LobbyViewController.GetComponentsInChildren<LobbyDownloadItem>(true))
            {
                string name = null;
                if (item is LobbyGachaItem)
                {
                    GachaDataListItem gachaData = Singleton<GachaDataManager>.Instance.GetItem(item.info.id);
                    name = (gachaData != null) ? gachaData.name : null;
                }
                else
                {
                    SlotDataListItem slotData = Singleton<SlotDataManager>.Instance.GetItem(item.info.id);
                    name = (slotData != null) ? slotData.name : null;
                }

                Button button = item.GetComponentInChildren<Button>(true);
                if (name != null && button != null)
                {
                    button.name = name;
                }
            }
        }

        void RestoreLocation()
        {
            LobbyViewLocationManager.LobbyItemLocation location = LobbyViewLocationManager.TakeSavedLocation();
            LobbyListView view = m_LobbyViewController.GetLobbyView(location.viewID) as LobbyListView;
            if (view != null)
            {
                m_LobbyViewController.GoTo(view, false);
                view.listView.JumpTo(location.listIndex);
            }
        }

        /// <summary>
        /// The launch notices the login gave, queued in their view order as one sequence: closing a
        /// notice shows the next, and following one (ClearSequence) ends the rest.
        /// </summary>
        void OpenLaunchPopups()
        {
            List<LobbyPopupInfo> infos = Singleton<User>.Instance.lobbyPopupInfos;
            if (infos == null)
            {
                return;
            }
            infos.Sort((a, b) => a.CompareTo(b));
            foreach (LobbyPopupInfo info in infos)
            {
                if (info.isShow)
                {
                    PopupManager.Instance.SequenceOpen<LobbyLaunchPopup>(PopupOptions.New(resourcePath: Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_LOBBY_POPUP, id: DEF.CACHED_LOBBY_POPUP), (popup) =>
                    {
                        popup.Init(info);
                    });
                }
            }
        }

        /// <summary>
        /// The popups only the lobby opens.
        /// </summary>
        void CachedLobbyPopups()
        {
            AddPopupCache<DailySpinPopup>(DEF.CACHED_DAILY_SPIN_POPUP_ID);
            AddPopupCache<DailyStampPopup>(DEF.CACHED_DAILY_STAMP_POPUP_ID);
            AddPopupCache<TopMenuPopup2>(DEF.CACHED_MENU_POPUP_ID);
            AddPopupCache<ShopPopup>(DEF.CACHED_SHOP_POPUP_ID);
            AddPopupCache<MembershipPopup>(DEF.CACHED_MEMBERSHIP_POPUP_ID);
            AddPopupCache<WelcomeBonusPopup>(DEF.CACHED_WELCOME_BONUS_POPUP_ID);
        }

        void AddPopupCache<T>(string id) where T : JALNEDOR.Popup.Popup
        {
            if (!PopupManager.Instance.HasCachedPopup(id))
            {
                PopupManager.Instance.AddPopupCache<T>(id, PopupOptions.New(resourcePath: Constants.RESOURCES_PATH_PREFABS_POPUP + id, id: id), true);
            }
        }
    }
}
