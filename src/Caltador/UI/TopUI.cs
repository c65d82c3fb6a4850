using System;
using System.Collections.Generic;
using DG.Tweening;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Popup;
using UnityEngine;

namespace Caltador.UI
{
    /// <summary>
    /// The top bar of the lobby, slots and gacha (object tag "GNB_TOP"): the player's coins, gems
    /// and level (their HUDs sit in its view), the back, menu and shop buttons, and the banners that
    /// show over play: level up, quest complete and the broadcast tickers.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class TopUI : MonoBehaviour
    {
        /// <summary>
        /// Hide slides the bar up to an anchored y of 150; Show returns it to 0.
        /// </summary>
        const float HIDE_Y = 150f;

        [SerializeField]
        Transform m_CollectCoinTr;
        [SerializeField]
        GameObject m_BackButton;
        [SerializeField]
        Transform m_MenuButton;
        [SerializeField]
        LevelUpPopup m_LevelUpPopup;
        [SerializeField]
        QuestCompletePopup m_QuestCompletePopup;
        [SerializeField]
        BroadcastLikePopup m_BroadcastLikePopup;
        [SerializeField]
        BroadcastFeedbackPopup m_BroadcastFeedbackPopup;

        public event Action OnBack;

        /// <summary>
        /// Where flying coins land: the coin counter.
        /// </summary>
        public Transform collectCoinTr
        {
            get { return m_CollectCoinTr; }
        }

        Queue<LevelUpBonusInfo> m_LevelUpQueue = new Queue<LevelUpBonusInfo>();
        bool m_LevelUpShowing;
        Queue<QuestCompleteInfo> m_QuestCompleteQueue = new Queue<QuestCompleteInfo>();
        bool m_QuestCompleteShowing;
        bool m_BroadcastLikeStarted;

        public static TopUI New(RectTransform parent, SlotOrientationType orientationType)
        {
            string resource;
            if (orientationType == SlotOrientationType.PORTRAIT)
            {
                resource = "PortraitGeneralTopUI";
            }
            else
            {
                resource = Constants.IS_PHONE_X ? DEF.PREFABS_GENERAL_TOP_UI_PHONEX : DEF.PREFABS_GENERAL_TOP_UI;
            }

            TopUI ui = Instantiate((Resources.Load(Constants.RESOURCES_PATH_PREFABS_UI + resource) as GameObject).GetComponent<TopUI>());
            ui.transform.SetParent(parent, false);
            return ui;
        }

        /// <summary>
        /// In the lobby (true) there is nothing to go back to, so the back button is hidden.
        /// </summary>
        public void SetViewMode(bool isLobby)
        {
            m_BackButton.SetActive(!isLobby);
        }

        public void Show(float duration)
        {
            Move(0f, duration);
        }

        public void Hide(float duration)
        {
            Move(HIDE_Y, duration);
        }

        void Move(float targetY, float duration)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.DOKill();
            rectTransform.DOAnchorPosY(targetY, duration).SetEase(Ease.OutQuint);
        }

        public void SetInteractable(bool value)
        {
            GetComponent<CanvasGroup>().blocksRaycasts = value;
        }

        public void OnClickBack()
        {
            if (OnBack != null)
            {
                OnBack();
            }
        }

        public void OnClickMenu()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            PopupManager.Instance.OpenCachedPopup<TopMenuPopup2>(DEF.CACHED_MENU_POPUP_ID, (popup) =>
            {
                popup.Init(m_MenuButton.position.x);
            });
        }

        public void OnClickShop()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            OpenShop();
        }

        /// <summary>
        /// The coin shop, cached in every scene.
        /// </summary>
        public void OpenShop()
        {
            PopupManager.Instance.SequenceOpenCachedPopup<CoinShopPopup>(DEF.CACHED_COINSHOP_POPUP_ID, (popup) =>
            {
                popup.Init(ShopType.NORMAL, CouponType.NONE, 0);
            });
        }

        /// <summary>
        /// Level-ups that come one after another are shown one after the other, each with its own reward.
        /// </summary>
        public void OpenLevelUpPopup(LevelUpBonusInfo levelUpBonusInfo)
        {
            m_LevelUpQueue.Enqueue(levelUpBonusInfo);
            if (!m_LevelUpShowing)
            {
                ShowNextLevelUp();
            }
        }

        void ShowNextLevelUp()
        {
            m_LevelUpShowing = m_LevelUpQueue.Count > 0;
            if (m_LevelUpShowing)
            {
                m_LevelUpPopup.Init(m_LevelUpQueue.Dequeue(), ShowNextLevelUp);
            }
        }

        /// <summary>
        /// Quests completed together are shown one after the other.
        /// </summary>
        public void OpenQuestCompletePopup(QuestCompleteInfo completeInfo)
        {
            m_QuestCompleteQueue.Enqueue(completeInfo);
            if (!m_QuestCompleteShowing)
            {
                ShowNextQuestComplete();
            }
        }

        void ShowNextQuestComplete()
        {
            m_QuestCompleteShowing = m_QuestCompleteQueue.Count > 0;
            if (m_QuestCompleteShowing)
            {
                m_QuestCompletePopup.Init(m_QuestCompleteQueue.Dequeue(), ShowNextQuestComplete);
            }
        }

        /// <summary>
        /// The first list starts the like ticker; later lists are added to it.
        /// </summary>
        public void PlayBroadcastLikePopup(BroadcastList broadcastList)
        {
            if (m_BroadcastLikeStarted)
            {
                m_BroadcastLikePopup.Renewal(broadcastList.broadcastItemInfos);
            }
            else
            {
                m_BroadcastLikeStarted = true;
                m_BroadcastLikePopup.Init(broadcastList.broadcastItemInfos);
            }
        }

        public void PlayBroadcastFeedbackPopup(string broadId)
        {
            m_BroadcastFeedbackPopup.Init(broadId);
        }

        public void PlayBroadcastFeedbackDummyPopup()
        {
            m_BroadcastFeedbackPopup.InitDummy();
        }
    }
}
