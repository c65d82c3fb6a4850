/*
 * Shows a pop-up card that lets the player like another player's win and collect coins for it.
 * Spawn fills the card, shows the like tab and slides the card up while fading it in. It also
 * starts a loop that alternates the game emblem with the user photo, and the card releases itself
 * if Like is not clicked within 6 seconds. Clicking Like switches to the result tab, plays a coin
 * stream that adds getCoin to the user's coins, and sends a like request that is retried on
 * failure up to a limit. Release fades the card out and then invokes the completion callback, or
 * hides the card at once when no callback is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR;
using DG.Tweening;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Net;
using Caltador.Scene;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Caltador.Lobby
{
    public class BroadcastLikeItem : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_Body;
        /// <summary>
        /// Local start position: the body rises 30 units above this y on spawn and returns to it on
        /// Release.
        /// </summary>
        [SerializeField] private Vector2 m_SpawnPos;

        [Header("- Emblem")] [SerializeField] private Image m_InGameEmblem;
        [SerializeField] private CanvasGroup m_UserPhoto;
        [SerializeField] private Image m_imgDefaultPhoto;
        [SerializeField] private RawImage m_rawPhoto;

        [Header("- UserName")] [SerializeField]
        private Text m_UserName;

        [Header("- Like Tab")] [SerializeField]
        private GameObject m_LikeTab;
        [SerializeField] private Image m_WinType;
        [SerializeField] private Text m_WinCoin;
        [SerializeField] private Button m_BtnLike;

        [Header("- Result Tab")] [SerializeField]
        private GameObject m_ResultTab;

        [SerializeField] private Image m_ImgThankYou;
        [SerializeField] private Image m_ImgCoin;
        [SerializeField] private Text m_GetCoin;
        [SerializeField] private Text m_GetCoinFx;
        [SerializeField] private Caltador.UI.UICurveMotion m_BonusCoin;
        [SerializeField] private Transform m_CoinSpawnPoint;
        [SerializeField] private Caltador.UI.TopUI topUI;

        private BroadcastItemInfo m_BroadItemInfo;
        private Action         m_OnCompleteCallback;

        /// <summary>
        /// Shared by every retry of the like request; it returns to 0 only once the retry limit is
        /// reached.
        /// </summary>
        private int m_CurrentRetryCnt;
        
        [Header("- WinType Sprites")]
        public Sprite[] winTypeSpr;

        void Awake()
        {
            // Added in Awake and removed in OnDestroy, so the handler is registered once for the
            // object's lifetime.
            m_BtnLike.onClick.AddListener(OnClickLike);
        }

        void OnDestroy()
        {
            m_BtnLike.onClick.RemoveListener(OnClickLike);
        }

        public void Spawn(BroadcastItemInfo broadItemInfo, Action onCompleteCallback)
        {
            m_OnCompleteCallback = onCompleteCallback;
            StartCoroutine(PlayAnimation(broadItemInfo));
        }

        private IEnumerator PlayAnimation(BroadcastItemInfo broadItemInfo)
        {
            UpdateContents(broadItemInfo);
            yield return new WaitForSeconds(0.01f);
            // UpdateContents activated the body; it is hidden for a moment before it is moved to
            // the spawn position and shown again.
            m_Body.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.01f);
            m_LikeTab.SetActive(true);
            m_ResultTab.SetActive(false);
            m_Body.transform.localPosition = m_SpawnPos;
            m_Body.gameObject.SetActive(true);
            // Rises 30 units and fades to full alpha over 0.5 s; after a Release without a
            // callback the alpha starts from 0.
            m_Body.transform.DOLocalMoveY(m_SpawnPos.y + 30f, 0.5f);
            m_Body.DOFade(1.0f, 0.5f);
            StartCoroutine(EmblemAlphaScroll());
            // After 6 s the card releases itself only if the button is still interactable; a click
            // clears that, and CoinStreamCoroutine's Release stops this coroutine first anyway.
            yield return new WaitForSeconds(6f);
            if (m_BtnLike.interactable)
            {
                Release();
            }
        }

        public void UpdateContents(BroadcastItemInfo broadItemInfo)
        {
            m_Body.gameObject.SetActive(true);
            m_BroadItemInfo = broadItemInfo;

            // emblem
            m_InGameEmblem.sprite = broadItemInfo.emblemImage;
            m_InGameEmblem.SetNativeSize();

            // define photo..
            RawPhotoDownload(broadItemInfo.broadcastInfo.photoUrl);

            // The emblem and the photo both start fully transparent, and EmblemAlphaScroll fades
            // them in by turns.
            m_InGameEmblem.color = new Color(1f, 1f, 1f, 0f);
            m_UserPhoto.alpha = 0f;

            m_UserName.text = broadItemInfo.broadcastInfo.userName;

            // Win types 1 to 4 index winTypeSpr at winType - 1, so 3 uses element 2; other values
            // keep the previous sprite, and the array needs four entries.
            if (broadItemInfo.broadcastInfo.winType > 0 && broadItemInfo.broadcastInfo.winType <= 4)
            {
                m_WinType.sprite = winTypeSpr[broadItemInfo.broadcastInfo.winType - 1];
                m_WinType.SetNativeSize();
            }

            m_WinCoin.text = Caltador.Util.Utils.GetShortenNumberEx(broadItemInfo.broadcastInfo.winCoin);
            m_GetCoin.text = Caltador.Util.Utils.GetShortenNumberEx(broadItemInfo.broadcastInfo.getCoin);
            // The effect text reuses the shortened value with a "+" prefix.
            m_GetCoinFx.text = "+" + m_GetCoin.text;

            m_LikeTab.SetActive(true);
            // Both tabs are left active here; PlayAnimation then hides the result tab before the
            // card is shown.
            m_ResultTab.SetActive(true);
            m_BonusCoin.gameObject.SetActive(false);
            m_BonusCoin.transform.position = m_CoinSpawnPoint.transform.position;
            // An interactable button marks the card as still awaiting a click; PlayAnimation's
            // timeout reads this, and OnClickLike and Release clear it.
            m_BtnLike.interactable = true;
        }

        /// <summary>
        /// Loops until StopAllCoroutines: every 2 s it swaps which of the emblem and the photo
        /// fades in, each fade lasting 0.5 s.
        /// </summary>
        private IEnumerator EmblemAlphaScroll()
        {
            m_LikeTab.SetActive(false);
            m_LikeTab.SetActive(true);
            while (true)
            {
                m_InGameEmblem.DOFade(1.0f, 0.5f);
                m_UserPhoto.DOFade(0.0f, 0.5f);
                yield return new WaitForSeconds(2f);
                m_InGameEmblem.DOFade(0.0f, 0.5f);
                m_UserPhoto.DOFade(1.0f, 0.5f);
                yield return new WaitForSeconds(2f);
            }
        }

        private void OnClickLike()
        {
            // Disabling first blocks a repeated click and stops the 6-second timeout from
            // releasing the card during the coin stream.
            m_BtnLike.interactable = false;
            
            CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            m_LikeTab.SetActive(false);
            m_ResultTab.SetActive(true);
            // The coins are credited by the coroutine on a timer; the credit does not wait for the
            // like request's response.
            StartCoroutine(CoinStreamCoroutine(m_BroadItemInfo.broadcastInfo.getCoin));
            RequestBroadLike();
        }

        private void RequestBroadLike()
        {
            var request = new BroadLikeReqData();
            request.target_userid = m_BroadItemInfo.broadcastInfo.targetUserId;
            request.broad_id = m_BroadItemInfo.broadcastInfo.broadId;
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeBroadcastLikeApi
                (new List<string> { "broad_like" }, request), resp =>
            {
                // A failed response, a missing body or like info that cannot be parsed all lead to
                // OnFailed, which resends this same request.
                if (!resp.isSuccess || resp.json == null)
                {
                    OnFailed(RequestBroadLike);
                    return;
                }

                var likeInfo = BroadcastLikeInfo.ParseData(resp.json);
                if (likeInfo==null)
                {
                    OnFailed(RequestBroadLike);
                    return;
                }
            });
        }
        
        private IEnumerator CoinStreamCoroutine(ulong addCoin)
        {
            // Timeline after a click: 0.75 s, then the coin effect flies to the top bar's collect
            // point, 0.5 s later the coins are added, and 1 s later the card is released, about
            // 2.25 s in total.
            yield return new WaitForSeconds(0.75f);
            m_BonusCoin.gameObject.SetActive(true);
            m_BonusCoin.GetComponent<ParticleSystem>().Play();
            m_BonusCoin.Play(topUI.collectCoinTr.position);
            CaltadorLobbySound.Instance.PlayCoinStreamStartSFX();
            yield return new WaitForSeconds(0.5f);
            Singleton<User>.Instance.coin.Value += addCoin;
            yield return new WaitForSeconds(1f);
            m_BonusCoin.gameObject.SetActive(false);
            Release();
        }

        private void OnFailed(Action retryFunction)
        {
            // With a limit of 3, the request goes out once and is retried up to 3 times; at the
            // limit the counter resets and the failure is dropped.
            if (m_CurrentRetryCnt >= Constants.HTTP_RETRY_COUNT)
            {
                m_CurrentRetryCnt = 0;
                return;
            }
            m_CurrentRetryCnt++;
            retryFunction();
        }

        /// <summary>
        /// delayTime delays only the fade, not the move back down; StopAllCoroutines also ends the
        /// emblem loop and any pending timeout or coin stream.
        /// </summary>
        public void Release(float delayTime=0f)
        {
            m_BtnLike.interactable = false;
            StopAllCoroutines();
            
            if (m_OnCompleteCallback != null)
            {
                m_Body.transform.DOLocalMoveY(m_SpawnPos.y, 0.5f);
                m_Body.DOFade(0.0f, 0.5f).SetDelay(delayTime).OnComplete(() =>
                {
                    m_Body.gameObject.SetActive(false);
                    // The callback is cleared after it runs, so a later Release takes the
                    // immediate-hide branch.
                    m_OnCompleteCallback();
                    m_OnCompleteCallback = null;
                });
            }
            else
            {
                m_Body.alpha = 0f;
                m_Body.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// The default photo stays visible until the download callback supplies a texture; a null
        /// URL keeps the default, and exceptions thrown during the call are swallowed.
        /// </summary>
        public void RawPhotoDownload(string pictureUrl)
        {
            try
            {
                m_imgDefaultPhoto.gameObject.SetActive(true);
                m_rawPhoto.gameObject.SetActive(false);

                if (pictureUrl != null)
                {
                    GameObjectSingleton<DownloadManager>.Instance.
                        WebDownloadImageInCache(pictureUrl,
                            x =>
                            {
                                m_rawPhoto.texture = x;
                                m_imgDefaultPhoto.gameObject.SetActive(false);
                                m_rawPhoto.gameObject.SetActive(true);
                            }, true);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
