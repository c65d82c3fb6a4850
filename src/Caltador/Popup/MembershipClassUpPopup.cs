/*
 * Plays the membership class-up reward sequence after a purchase and pays out the class-up bonus
 * coins. Init hides the elements and starts PopupCoroutine. PopupCoroutine fetches membership data
 * through RequestMembership when the class list is still missing, then fades in the class card,
 * runs its gauge animation and reveals the bonus coin panel with its collect button.
 * OnClickCollect starts ResultPopupCoroutine, which plays the final animation, adds the bonus to
 * the user's coins and calls Close. Close then runs the callback given to Init. Waits and tweens
 * run on unscaled real time.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Caltador.Model;
using Caltador.Lobby;
using Caltador.Net;
using Caltador.UI;
using Caltador.Util;

namespace Caltador.Popup
{
    public class MembershipClassUpPopup : PausePopup
    {
        [SerializeField] private Image m_imgBg;
        [SerializeField] private Image m_imgWow;
        [SerializeField] private Text m_txtCongInfo;
        [SerializeField] private Text m_txtClassInfo;

        [Header("- Membership Item")]
        [SerializeField] private MembershipClassUpItem m_membershipClassUpItem;

        [Header("- BonusCoin Panel")]
        [SerializeField] private GameObject m_bonusCoinPanel;
        [SerializeField] private AnimatedNumberCountEx m_txtCoinValue;
        [SerializeField] private Button m_btnCollect;

        [Header("- Sound")]
        public SFXAudioClipInfo wowSFX;

        private int m_CurrentRetryCnt;
        /// <summary>
        /// Purchase response kept from Init; its membershipInfo.membershipUpBonusCoin is both shown
        /// on the panel and added to the user's coins.
        /// </summary>
        private ResponseBuyProduct m_resBuyProduct;
        /// <summary>
        /// Player class and point data from the last parsed response; ResultPopupCoroutine picks
        /// its final animation from myClass.
        /// </summary>
        private MembershipMyInfo m_myMembershipInfo;
        /// <summary>
        /// Per-class data from the last parsed response; it stays null until a fetch succeeds, and
        /// PopupCoroutine fetches only while it is null.
        /// </summary>
        private List<MembershipItemInfo> m_MemberClassInfo;

        // 알파값 0인 컬러
        private Color alphaZero = new Color(1f, 1f, 1f, 0f);

        [SerializeField] private Animator m_Ani;
        /// <summary>
        /// Set before the null check in Init, so the callback is stored even when no purchase
        /// response is given.
        /// </summary>
        private Action m_onCloseCallback;

        public void Init(ResponseBuyProduct resBuyProduct, PausePopupType pauseType, Action onCloseCallback)
        {
            Init(pauseType);

            m_onCloseCallback = onCloseCallback;

            // With a null response the popup keeps its previous state: nothing is hidden and
            // PopupCoroutine is not started.
            if (resBuyProduct == null)
                return;
            
            m_resBuyProduct = resBuyProduct;

            // White with alpha 0 also resets any tint, and since DOFade changes only alpha, the
            // later fades to 1 end fully opaque white.
            m_imgBg.color = alphaZero;
            m_imgWow.color = alphaZero;
            m_txtCongInfo.color = alphaZero;
            m_txtClassInfo.color = alphaZero;
            m_membershipClassUpItem.HideUI();
            m_bonusCoinPanel.SetActive(false);
            // The collect button stays hidden until the bonus panel is revealed, and is made
            // interactable again here because OnClickCollect turns that off.
            m_btnCollect.gameObject.SetActive(false);
            m_btnCollect.interactable = true; // 중복 터치 방지

            StartCoroutine(PopupCoroutine());
        }

        /// <summary>
        /// A failed or empty response retries immediately with no limit and no delay, and the retry
        /// carries the same callback, so onCompleteCallback runs once a retry succeeds.
        /// </summary>
        public void RequestMembership(Action onCompleteCallback)
        {            
            // 멤버십 클래스 정보
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeApi(new List<string> { "membership" }), resp =>
            {
                // A response counts as failed when the request reports an error or carries no JSON
                // body.
                if (!resp.isSuccess || resp.json is null)
                {
                    // A waiter on the first callback, such as PopupCoroutine, is released when a
                    // later retry succeeds.
                    RequestMembership(onCompleteCallback);
                    return;
                }

                // m_MemberClassInfo becomes non-null in this call when the response has a
                // classinfo part, and that null check is what PopupCoroutine tests before
                // fetching.
                ParseData(resp.json);
                m_CurrentRetryCnt = 0;            
                // Reached only on the success path, so the callback runs once for the request that
                // finally succeeds.
                onCompleteCallback();
            });
        }

        /// <summary>
        /// myinfo and classinfo are each applied only when present, so a missing part leaves the
        /// earlier value in place; each field read passes 0, or an empty string for title, as its
        /// fallback to JsonWrapper.
        /// </summary>
        private void ParseData(JsonData json)
        {
            JsonData classInfo = json["membership"];
            JsonData jMyInfo = classInfo["myinfo"];
            JsonData jClassInfo = classInfo["classinfo"];
            if (jMyInfo != null)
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
            }

            if (jClassInfo != null)
            {
                // A new list replaces the old one, so classes from an earlier response never mix
                // with these; list order follows the JSON array order.
                m_MemberClassInfo = new List<MembershipItemInfo>();
                for (int i = 0; i < jClassInfo.Count; ++i)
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
                }
            }
        }

        IEnumerator PopupCoroutine()
        {
            
            // The 0.5 s wait uses real time, so it is not affected by Time.timeScale.
            yield return new WaitForSecondsRealtime(0.5f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX
                (wowSFX.id, wowSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            // Data parsed by an earlier fetch is reused. Otherwise the coroutine polls once per
            // frame until RequestMembership's callback sets the flag, and because failures keep
            // retrying, it stays here until one request succeeds.
            if (m_MemberClassInfo == null)
            {
                bool isMemData = false;
                RequestMembership(() => { isMemData = true; });
                while (isMemData == false)
                {
                
                    yield return null;
                }
            }
        
            // SetUpdate(true) makes each tween run on unscaled time, matching the
            // WaitForSecondsRealtime waits.
            m_imgBg.DOFade(1f, 0.5f).SetUpdate(true);
            m_imgWow.DOFade(1f, 0.5f).SetUpdate(true);
            m_txtClassInfo.DOFade(1f, 0.5f).SetUpdate(true);
            m_Ani.Play("Body");
            // The card needs the purchase response, the class list and the player's info together,
            // so this must come after the fetch above.
            m_membershipClassUpItem.Init(m_resBuyProduct, m_MemberClassInfo, m_myMembershipInfo);
            m_membershipClassUpItem.FadeIn();
            yield return new WaitForSecondsRealtime(1f);
            // Waits for the card's gauge coroutine to finish before moving on to the bonus stage.
            yield return StartCoroutine(m_membershipClassUpItem.MembershipGaugeCoroutine());
            m_imgWow.DOFade(0f, 0.5f).SetUpdate(true);
            m_txtClassInfo.DOFade(0f, 0.5f).SetUpdate(true);
            m_Ani.Play("Body_2nd");
            m_membershipClassUpItem.OpenBonusCoin();
            yield return new WaitForSecondsRealtime(1f);
            m_bonusCoinPanel.SetActive(true);
            int numRatio = 0;
            // Shifts the panel 30 units per decimal digit beyond four. For a bonus of 250000,
            // log10 is about 5.4, truncated to 5, minus 3 gives 2, so x = 60. A bonus of 1000
            // gives 0, and 500 gives -30.
            numRatio= (int)Mathf.Log10(m_resBuyProduct.membershipInfo.membershipUpBonusCoin) - 3;

            // Log10 of 0 is negative infinity, so a zero bonus is put back at the unshifted
            // position.
            if (m_resBuyProduct.membershipInfo.membershipUpBonusCoin == 0)
            {
                numRatio = 0;
            }
            // A duration of 0 makes the move take effect at once.
            m_bonusCoinPanel.transform.DOLocalMoveX(numRatio * 30f, 0f).SetUpdate(true);
            m_btnCollect.gameObject.SetActive(true);
            m_txtCoinValue.SetNumber((long)m_resBuyProduct.membershipInfo.membershipUpBonusCoin, true);
        }


        /// <summary>
        /// After the base close, the congratulation text is made transparent again, and then the
        /// callback from Init runs.
        /// </summary>
        public override void Close()
        {
            base.Close();
            m_txtCongInfo.color = alphaZero;
            m_onCloseCallback();
        }

        public void OnClickCollect()
        {
            // 중복 터치 방지
            m_btnCollect.interactable = false;
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonCollectSFX();
            }

            StartCoroutine(ResultPopupCoroutine());
        }

        /// <summary>
        /// Runs after the collect tap: it shows the congratulation text and card effect for 3 s,
        /// fades everything out over 0.5 s, waits 1 s more, then credits the coins and closes.
        /// </summary>
        IEnumerator ResultPopupCoroutine()
        {
            m_bonusCoinPanel.SetActive(false);
            m_btnCollect.gameObject.SetActive(false);
            m_imgWow.DOFade(1f, 0.5f).SetUpdate(true);
            // The wow sound plays a second time once the congratulation text has finished fading
            // in.
            m_txtCongInfo.DOFade(1f, 0.5f).SetUpdate(true).OnComplete(() =>
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(wowSFX.id, wowSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            });;
            // Classes 7 and above get "Body_3rd", lower classes "Body_3rd_N". This reads
            // m_myMembershipInfo, so the player's info must have been parsed before Collect is
            // tapped.
            m_Ani.Play(m_myMembershipInfo.myClass >= 7 ? "Body_3rd" : "Body_3rd_N");
            m_membershipClassUpItem.ActiveCardFX();
            yield return new WaitForSecondsRealtime(3f);
            m_imgBg.DOFade(0f, 0.5f).SetUpdate(true);
            m_imgWow.DOFade(0f, 0.5f).SetUpdate(true);
            m_txtCongInfo.DOFade(0f, 0.5f).SetUpdate(true);
            m_membershipClassUpItem.FadeOut();
            yield return new WaitForSecondsRealtime(1f);
            // Coins are credited only here, about 4 s after the tap, and before Close runs the
            // close callback.
            Singleton<User>.Instance.coin.Value += m_resBuyProduct.membershipInfo.membershipUpBonusCoin;
            Close();
        }

    }
}
