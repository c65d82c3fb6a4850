/*
 * Runs the lobby's bottom bar. It slides on and off screen with a DOTween anchor tween, switches
 * lobby views, and opens popups for quests, inbox, gifts, daily stamp and Facebook connect. Most
 * popup buttons follow one order: lock the lobby scene's buttons, play a click sound if the lobby
 * sound instance exists, open a cached popup, and unlock the buttons in the popup's close
 * callback. The daily spin first queries the server through the HTTP manager and parses the reply
 * into spin info; its popup opens only after that succeeds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JALNEDOR.UI;
using JALNEDOR.Popup;
using LitJson;
using Caltador.Scene;
using Caltador.Popup;
using Caltador.Net;
using Caltador.Model;
using Caltador.UI;

namespace Caltador.Lobby
{
    public class LobbyBottomUI : MonoBehaviour
    {
        /// <summary>
        /// Anchored Y position used by Hide, which places the bar below its shown position of 0.
        /// </summary>
        float HIDE_Y = -200.0f;

        RectTransform m_RectTransform;
        LobbyScene m_LobbyScene;

        [SerializeField]
        DailySpinController m_dailySpinController;
        [SerializeField]
        QuestButtonView m_questButtonView;

        CanvasGroup m_CanvasGroup;

        /// <summary>
        /// Loads the prefab from the UI resources path and instantiates it. It parents the copy
        /// with worldPositionStays false, so the copy keeps its prefab layout relative to the new
        /// parent.
        /// </summary>
        public static LobbyBottomUI New(RectTransform parent)
        {
            string resourceName;
            resourceName = (Constants.IS_PAD) ? "GeneralLobbyBottomUI_new" : "GeneralLobbyBottomUI_new";

            LobbyBottomUI ret = GameObject.Instantiate((Resources.Load(Constants.RESOURCES_PATH_PREFABS_UI + resourceName) as GameObject).GetComponent<LobbyBottomUI>());
            ret.transform.SetParent(parent, false);
            return ret;
        }

        void Awake()
        {
            m_RectTransform = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();
        }

        // Use this for initialization
        void Start()
        {
            // Resolved from the parent hierarchy in Start. Every click handler that switches views
            // or locks buttons goes through this reference.
            m_LobbyScene = GetComponentInParent<LobbyScene>();
        }

        public void Show(float duration = 0.3f, Ease ease = Ease.OutQuint)
        {
            Move(0f, duration, ease);
        }

        /// <summary>
        /// Only toggles raycast blocking on the canvas group, so the bar stays visible while it
        /// ignores or accepts clicks.
        /// </summary>
        public void SetInteractable(bool value)
        {
            m_CanvasGroup.blocksRaycasts = value;
        }

        public void Hide(float duration = 0.3f, Ease ease = Ease.OutQuint)
        {
            Move(HIDE_Y, duration, ease);
        }

        /// <summary>
        /// DOKill stops any running tween on this transform first, so a Show issued during a Hide
        /// does not fight the earlier tween. On completion, both Show and Hide re-enable raycasts.
        /// </summary>
        void Move(float targetY, float duration, Ease ease = Ease.OutQuint)
        {
            m_RectTransform.DOKill();
            m_RectTransform.DOAnchorPosY(targetY, duration).SetEase(ease).OnComplete(() => SetInteractable(true));
        }

        public void OnMissionButtonClick()
        {
        }

        public void OnPremiumSlotsbuttonClicke()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            m_LobbyScene.lobbyViewController.GoTo("premium");
        }

        public void OnBonusButtonClick()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            m_LobbyScene.lobbyViewController.GoTo("gacha");
        }

        public void OnClickFBConnect()
        {
            // Unlike the other popup buttons, this one neither locks nor unlocks the lobby
            // buttons.
            PopupManager.Instance.SequenceOpenCachedPopup<FBConnectPopup>(DEF.CACHED_FB_CONNECT_POPUP_ID, (obj) =>
                {
                    obj.Init(PausePopupType.INGAME);
                });
        }

        public void OnClickQuest()
        {
            // Locked here and unlocked only by the close callback passed to the popup's Init
            // below.
            m_LobbyScene.LockButtons(true);
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            PopupManager.Instance.SequenceOpenCachedPopup<DailyQuestPopup>(DEF.CACHED_QUEST_POPUP_ID, (obj) =>
			{
                obj.Init(PausePopupType.INGAME, () => { m_LobbyScene.LockButtons(false);  });
			});
        }

        public void OnClickInbox()
        {
            m_LobbyScene.LockButtons(true);
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            PopupManager.Instance.SequenceOpenCachedPopup<InboxPopup>(DEF.CACHED_INBOX_POPUP_ID, (obj) =>
			{
                obj.Init(InboxType.INBOX, PausePopupType.INGAME, () => { m_LobbyScene.LockButtons(false); });
			});
        }


        public void OnClickSendGift()
        {
            m_LobbyScene.LockButtons(true);
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            PopupManager.Instance.SequenceOpenCachedPopup<InboxPopup>(DEF.CACHED_INBOX_POPUP_ID, (obj) =>
			{
                obj.Init(InboxType.SENDGIFT, PausePopupType.INGAME, () => { m_LobbyScene.LockButtons(false); });
			});
        }


        public void OnClickHelp()
        {
        }

        public void OnClickDailyStamp()
        {
            m_LobbyScene.LockButtons(true);
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            PopupManager.Instance.SequenceOpenCachedPopup<DailyStampPopup>(DEF.CACHED_DAILY_STAMP_POPUP_ID, (obj) =>
			{
				obj.Init(() => { m_LobbyScene.LockButtons(false); });
			});
        }

        public void OnClickDailySpin()
        {
            m_LobbyScene.LockButtons(true);
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            RequestDailySpinQuery();
        }

        void RequestDailySpinQuery()
        {
            // Asks for a "normal" spin when the controller has no remaining spins (0); any other
            // count asks for "special".
            string type = ((m_dailySpinController.dailySpinRemain == 0)) ? "normal" : "special";
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeDailySpinApi(new List<string> { "daily_spin" }, "query", type), (resp) =>
            {
                // On a failed request or empty JSON, an error popup opens. OK repeats the whole
                // query with the buttons still locked; any other close unlocks them.
                if (!resp.isSuccess || resp.json == null)
                {
                    PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, (obj) =>
                   {
                       obj.Init(NoticeType.CONNECTION, (closeType) =>
                        {
                            if (closeType == MsgCloseType.OK)
                                RequestDailySpinQuery();
                            else
                                m_LobbyScene.LockButtons(false);
                        });
                   }, null);
                }
                else
                {
                    DailySpinInfo info = ParseDailySpin(resp.json);
                    // When parsing fails no popup opens, so the lobby buttons are unlocked here.
                    if (info != null)
                    {
                        PopupManager.Instance.SequenceOpenCachedPopup<DailySpinPopup>(DEF.CACHED_DAILY_SPIN_POPUP_ID, (obj) =>
                        {
                            obj.Init(info, () => { m_LobbyScene.LockButtons(false); });
                        });
                    }
                    else
                        m_LobbyScene.LockButtons(false);
                }
            });
        }

        /// <summary>
        /// Reads the "daily_spin" node. Any exception while parsing makes the result null, and the
        /// caller then unlocks the buttons without opening a popup. The instance created first is
        /// replaced by the one ParseData returns.
        /// </summary>
        DailySpinInfo ParseDailySpin(JsonData json)
        {
            DailySpinInfo info = null;
            try
            {
                info = new DailySpinInfo();
                JsonData jsonDailySpin = json["daily_spin"];
                info = DailySpinInfo.ParseData(jsonDailySpin);
                // Only a positive remaining count is written to the model; zero or a negative
                // value leaves the model's previous value in place.
                if (info.enterRemain > 0)
                {
                    m_LobbyScene.model.dailySpinRemain.Value = (ulong)info.enterRemain;
                }
                if (info.type == DailySpinType.SPECIAL)
                {

                    // Special spin details are parsed from the same "daily_spin" node and attached
                    // to the spin info.
                    SpecialSpinInfo specialSpinInfo = SpecialSpinInfo.ParseData(jsonDailySpin);
                    info.specialSpinInfo = specialSpinInfo;
                }
            }
            catch (System.Exception ex)
            {
                info = null;
            }
            return info;
        }

		/// <summary>
		/// Forwards quest progress straight to the serialized quest button view.
		/// </summary>
		public void UpdateQuestButton(int curCount, int maxCount, bool isCompleted)
		{
			m_questButtonView.SetText(curCount, maxCount, isCompleted);
		}
    }
}
