/*
 * Shows the membership screen: the classes as cards in a snapping horizontal list, the four
 * benefit values of the selected class, and info bubbles that toggle on tap. Init hides the
 * benefit bubbles, lowers background music and requests membership data. ParseData builds one card
 * per class, snaps the list to the player's class and fills in its benefits. Listeners attached in
 * Start keep the benefits in step with the list: selecting a card shows its benefits and plays its
 * effect, and dragging zeroes them and closes all bubbles. Failed requests go through OnFailed,
 * which retries up to a set count and then asks the user.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.Popup;
using Caltador.Lobby;
using Caltador.Net;
using Caltador.UI;
using Caltador.Util;

namespace Caltador.Popup
{
    public class MembershipPopup : JALNEDOR.Popup.Popup
    {
        /// <summary>
        /// Player class and points from the last response; myClass picks the starting card and the
        /// first benefits shown.
        /// </summary>
        private MembershipMyInfo m_myMembershipInfo;
        /// <summary>
        /// Class list in response order; its indices are the card indices used by
        /// UpdateClassBenefits and by the scroll snap's events.
        /// </summary>
        private List<MembershipItemInfo> m_MemberClassInfo;

        [SerializeField] private ScrollRectSnap m_scrollSnap;
        /// <summary>
        /// Parent transform for the card instances created in ParseData.
        /// </summary>
        [SerializeField] private GameObject m_memberShipList;

        [Header("[Benefits]")]
        [SerializeField] private JALNEDOR.UI.AnimatedNumberCount txtShopCoins;
        [SerializeField] private Button btnInfoShopCoins;
        [SerializeField] private JALNEDOR.UI.AnimatedNumberCount txtFreeCoinBonus;
        [SerializeField] private Button btnInfoFreeCoinBonus;
        [SerializeField] private JALNEDOR.UI.AnimatedNumberCount txtLevelUpBonus;
        [SerializeField] private Button btnInfoLevelUpBonus;
        [SerializeField] private JALNEDOR.UI.AnimatedNumberCount txtGiftReceiving;
        [SerializeField] private Button btnInfoGiftReceiving;

        [Header("[Bubble Infos]")]
        [SerializeField] private ToastMsgPopup bubbleInfoShopCoins;
        [SerializeField] private ToastMsgPopup bubbleInfoFreeCoinBonus;
        [SerializeField] private ToastMsgPopup bubbleInfoLevelUpBonus;
        [SerializeField] private ToastMsgPopup bubbleInfoGiftReceiving;
        [SerializeField] private ToastMsgPopup bubbleInfoMyMembership;

        /// <summary>
        /// Count of consecutive failed requests; OnFailed raises it, and a successful parse or
        /// reaching the limit resets it to 0.
        /// </summary>
        private int m_CurrentRetryCnt;

        #region Initialize

        /// <summary>
        /// Start runs once per component, so the listeners stay registered across repeated Init and
        /// Close calls until OnDestroy removes them.
        /// </summary>
        private void Start()
        {
            AttatchEvent();
        }

        private void OnDestroy()
        {
            DetatchEvent();
        }

        /// <summary>
        /// Every Init hides the bubbles and fetches fresh data. With music on, the BGM is lowered
        /// to 0.7, and OnClickClose sets it back to 1.
        /// </summary>
        public override void Init()
        {
            base.Init();
            HideAllBubbleInfos();
            RequestMembership();
            if(Settings.music)
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.BgmVolume = 0.7f;
        }

        /// <summary>
        /// m_scrollSnap.Clear runs before base.Close on every close path, including the one taken
        /// from OnFailed.
        /// </summary>
        public override void Close()
        {
            m_scrollSnap.Clear();
            base.Close();
        }

        public void RequestMembership()
        {            
            // 멤버십 클래스 정보
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeApi(new List<string> { "membership" }), resp =>
            {
                // A failed request or missing JSON goes to OnFailed with this method passed as the
                // retry action.
                if (!resp.isSuccess || resp.json is null)
                {
                    OnFailed(RequestMembership);
                    return;
                }

                ParseData(resp.json);
                // Only a successful parse resets the count, so OnFailed's limit counts consecutive
                // failures.
                m_CurrentRetryCnt = 0;
            });
        }

        /// <summary>
        /// Parses like the class-up popup, and also passes the player's info to the my-membership
        /// bubble and creates one card for each class entry.
        /// </summary>
        private void ParseData(JsonData json)
        {
            JsonData classInfo = json["membership"];
            JsonData jMyInfo = classInfo["myinfo"];
            JsonData jClassInfo = classInfo["classinfo"];
            if(jMyInfo != null)
            {
                m_myMembershipInfo = new MembershipMyInfo();
                m_myMembershipInfo.myClass = JsonWrapper.GetInt(jMyInfo, "myclass", 0);
                m_myMembershipInfo.myPoint = JsonWrapper.GetInt(jMyInfo, "mypoint", 0);
                m_myMembershipInfo.prev6Point = JsonWrapper.GetInt(jMyInfo, "prev6Point", 0);
                m_myMembershipInfo.thisPoint = JsonWrapper.GetInt(jMyInfo, "thisPoint", 0);
                m_myMembershipInfo.totalPoint = JsonWrapper.GetInt(jMyInfo, "totalPoint", 0);
                m_myMembershipInfo.startPoint = JsonWrapper.GetInt(jMyInfo, "startPoint", 0);
                m_myMembershipInfo.nextPoint = JsonWrapper.GetInt(jMyInfo, "nextPoint", 0);
                m_myMembershipInfo.nextClass = JsonWrapper.GetInt(jMyInfo, "nextClass", 0);
                // The my-membership bubble gets the new info object each time a myinfo part is
                // parsed.
                bubbleInfoMyMembership.GetComponent<MembershipMyPointInfo>().Init(m_myMembershipInfo);
            }

            if (jClassInfo != null)
            {
                m_MemberClassInfo = new List<MembershipItemInfo>();
                for (int i = 0;  i < jClassInfo.Count; ++i)
                {
                    var data = new MembershipItemInfo();
                    data.id = JsonWrapper.GetInt(jClassInfo[i], "id", 0);
                    data.title = JsonWrapper.GetString(jClassInfo[i], "title", string.Empty);
                    data.bonus = JsonWrapper.GetULong(jClassInfo[i], "bonus", 0L);
                    data.shopCoins = JsonWrapper.GetInt(jClassInfo[i], "shopCoins", 0);
                    data.freeCoin = JsonWrapper.GetInt(jClassInfo[i], "freeCoin", 0);
                    data.levelUp = JsonWrapper.GetInt(jClassInfo[i], "levelUp", 0);
                    data.giftReceiving = JsonWrapper.GetInt(jClassInfo[i], "giftReceiving", 0);
                    data.startPoint = JsonWrapper.GetInt(jClassInfo[i], "startPoint", 0);
                    data.nextPoint = JsonWrapper.GetInt(jClassInfo[i], "nextPoint", 0);
                    m_MemberClassInfo.Add(data);

                    // A card prefab is loaded from Resources and instantiated once per class
                    // entry.
                    string membershipPath = Constants.RESOURCES_PATH_PREFABS_UI + "MembershipItem";
                    GameObject membershipFab = Instantiate(Resources.Load(membershipPath) as GameObject);

                    MembershipItem membership = membershipFab.GetComponent<MembershipItem>();
                    membership.Init(this);

                    Vector3 namePaneLocalPos = membershipFab.transform.localPosition;
                    // Cards sit 550 units apart on x in array order, so the entry at i = 2 goes to
                    // x = 1100; y and z keep the prefab's own values.
                    membershipFab.transform.localPosition = new Vector3(i*550, namePaneLocalPos.y, namePaneLocalPos.z);
                    // Passing false keeps that local position under the list parent instead of
                    // keeping the world position.
                    membershipFab.transform.SetParent(m_memberShipList.transform, false);
                }

                // Both calls read m_myMembershipInfo, so this or an earlier response must have had
                // a myinfo part. myClass is used as one-based for benefits: for myClass 3 the
                // scroll snap gets 3, while the benefits come from list index 2.
                m_scrollSnap.Init(m_myMembershipInfo.myClass);
                UpdateClassBenefits(m_myMembershipInfo.myClass-1);

                // Each class entry is passed to the scroll snap together with the player's info,
                // after the snap has been initialised.
                for (int i = 0; i < m_MemberClassInfo.Count; ++i)
                {
                    m_scrollSnap.UpdateData(m_MemberClassInfo[i], m_myMembershipInfo);
                }
            }


        }
        #endregion

        #region EventHandler

        private void AttatchEvent()
        {
            m_scrollSnap.onItemSelected.AddListener(OnItemSelected);
            m_scrollSnap.onItemDragging.AddListener(OnItemDragging);
        }

        private void DetatchEvent()
        {
            m_scrollSnap.onItemSelected.RemoveListener(OnItemSelected);
            m_scrollSnap.onItemDragging.RemoveListener(OnItemDragging);
        }

        /// <summary>
        /// index is the same position in m_MemberClassInfo and in the scroll snap's
        /// membershipItems, so both must hold the classes in the same order.
        /// </summary>
        private void OnItemSelected(int index)
        {
            UpdateClassBenefits(index);
            m_scrollSnap.membershipItems[index].PlayBgEffect(index);
        }

        /// <summary>
        /// While dragging, the benefit values drop to 0 and every bubble closes until a card is
        /// selected again.
        /// </summary>
        private void OnItemDragging()
        {
            ClearClassBenefits();
            CloseAllToastPopup();
        }

        /// <summary>
        /// With a limit of 3, failures one to three retry at once and raise the count to 3. The
        /// fourth failure resets the count to 0 and opens the connection notice. Confirm retries
        /// with a fresh count, and any other close type closes this popup.
        /// </summary>
        private void OnFailed(System.Action retryFunction)
        {
            if (m_CurrentRetryCnt >= Constants.HTTP_RETRY_COUNT)
            {
                m_CurrentRetryCnt = 0;
                GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x =>
                {
                    x.Init(NoticeType.CONNECTION, closeType =>
                    {
                        if (closeType == MsgCloseType.BTN_CONFIRM)
                        {
                            retryFunction.Invoke();
                        }
                        else // 창닫기는 팝업 닫기
                        {
                            Close();
                        }
                    });
                });
            }
            else
            {
                ++m_CurrentRetryCnt; // 리트라이 카운트
                retryFunction.Invoke();
            }
        }
        #endregion

        #region Stage-Handler
        /// <summary>
        /// index is zero-based into m_MemberClassInfo and must be inside the list.
        /// </summary>
        private void UpdateClassBenefits(int index)
        {
            txtShopCoins.SetNumber(m_MemberClassInfo[index].shopCoins, true);
            txtFreeCoinBonus.SetNumber(m_MemberClassInfo[index].freeCoin, true);
            txtLevelUpBonus.SetNumber(m_MemberClassInfo[index].levelUp, true);
            txtGiftReceiving.SetNumber(m_MemberClassInfo[index].giftReceiving, true);
        }

        /// <summary>
        /// Zeroes all four benefit numbers; used while dragging and when closing.
        /// </summary>
        private void ClearClassBenefits()
        {
            txtShopCoins.SetNumber(0, true);
            txtFreeCoinBonus.SetNumber(0, true);
            txtLevelUpBonus.SetNumber(0, true);
            txtGiftReceiving.SetNumber(0, true);
        }

        /// <summary>
        /// Closes all five bubbles, including the my-membership one that HideAllBubbleInfos leaves
        /// alone.
        /// </summary>
        private void CloseAllToastPopup()
        {
            bubbleInfoShopCoins.Close();
            bubbleInfoFreeCoinBonus.Close();
            bubbleInfoLevelUpBonus.Close();
            bubbleInfoGiftReceiving.Close();
            bubbleInfoMyMembership.Close();
        }
        #endregion

        #region Click Event
  
        /// <summary>
        /// Each info button toggles its bubble. An open bubble closes; otherwise every bubble is
        /// closed first and then this one opens, so a tap leaves only this bubble showing. A bubble
        /// under an inactive parent counts as closed, since the check uses activeInHierarchy.
        /// </summary>
        public void OnClickShopCoins()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }

            if (bubbleInfoShopCoins.gameObject.activeInHierarchy)
            {
                bubbleInfoShopCoins.Close();
            }
            else
            {
                CloseAllToastPopup();
                bubbleInfoShopCoins.Init();
            }
        }

        /// <summary>
        /// Same toggle as OnClickShopCoins, for the free coin bonus bubble.
        /// </summary>
        public void OnClickFreeCoinBonus()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }

            if (bubbleInfoFreeCoinBonus.gameObject.activeInHierarchy)
            {
                bubbleInfoFreeCoinBonus.Close();
            }
            else
            {
                CloseAllToastPopup();
                bubbleInfoFreeCoinBonus.Init();
            }
        }

        /// <summary>
        /// Same toggle, for the level-up bonus bubble.
        /// </summary>
        public void OnClickLevelUpBonus()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            
            if (bubbleInfoLevelUpBonus.gameObject.activeInHierarchy)
            {
                bubbleInfoLevelUpBonus.Close();
            }
            else
            {
                CloseAllToastPopup();
                bubbleInfoLevelUpBonus.Init();
            }
        }

        /// <summary>
        /// Same toggle, for the gift receiving bubble.
        /// </summary>
        public void OnClickGiftReceiving()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }

            if (bubbleInfoGiftReceiving.gameObject.activeInHierarchy)
            {
                bubbleInfoGiftReceiving.Close();
            }
            else
            {
                CloseAllToastPopup();
                bubbleInfoGiftReceiving.Init();
            }
        }

        /// <summary>
        /// Same toggle, for the bubble that ParseData fills with the player's points.
        /// </summary>
        public void OnClickMyInfo()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }

            if (bubbleInfoMyMembership.gameObject.activeInHierarchy)
            {
                bubbleInfoMyMembership.Close();
            }
            else
            {
                CloseAllToastPopup();
                bubbleInfoMyMembership.Init();
            }
        }

        /// <summary>
        /// Clears the benefits and bubbles, closes the popup, and with music on restores the BGM
        /// volume to the 1 that Init lowered to 0.7.
        /// </summary>
        public void OnClickClose()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX();
            }
            
            ClearClassBenefits();
            CloseAllToastPopup();
            Close();
            if(Settings.music)
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.BgmVolume = 1f;
        }

        /// <summary>
        /// Hides the four benefit bubbles directly with SetActive; the my-membership bubble is left
        /// as it is.
        /// </summary>
        private void HideAllBubbleInfos()
        {
            bubbleInfoShopCoins.gameObject.SetActive(false);
            bubbleInfoFreeCoinBonus.gameObject.SetActive(false);
            bubbleInfoLevelUpBonus.gameObject.SetActive(false);
            bubbleInfoGiftReceiving.gameObject.SetActive(false);
        }
        #endregion
    }
}
