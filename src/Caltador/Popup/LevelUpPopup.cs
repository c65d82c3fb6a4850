/*
 * Shows a level-up reward popup. Init fills the texts and emblem from a LevelUpBonusInfo, logs the
 * level and starts ShowPanel, which slides the body down, reveals the bonus details and then runs
 * ClosePanel. ClosePanel counts the total-coin text down to zero while a coin stream flies from
 * that text to the top UI, then slides the body back up and calls the completion callback. A swipe
 * in the first three seconds replaces this with SkipPanel, a faster version of the same ending,
 * and m_canSkip keeps the two endings from both running.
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
using DG.Tweening;
using JALNEDOR.Sound;
using Caltador.Popup;

namespace Caltador.Popup
{
    public class LevelUpPopup : MonoBehaviour
    {
        [SerializeField] private GameObject m_goBody;
        [SerializeField] private GameObject m_goInitialPanel;
        [SerializeField] private GameObject m_goInfosPanel;
        [SerializeField] private Text m_txtLevel;
        [SerializeField] private Text m_txtDefaultCoin;
        [SerializeField] private Image m_imgEmblem;
        [SerializeField] private Text m_txtBonusRate;
        [SerializeField] private Text m_txtTotalCoin;

        [SerializeField] private Animator m_bodyAnim;

        [SerializeField] private CoinStreamController m_bonusCoin;
        [SerializeField] private CoinStreamController m_bonusCoinFast;

        /// <summary>
        /// Found in Awake among the parents, so the popup must sit below a TopUI; coin streams are
        /// instantiated under it and fly to its collect point.
        /// </summary>
        private TopUI m_topUI;

        [SerializeField] private RectTransform m_rect;
        [SerializeField] private Sprite[] m_emblem;

        private int m_level;
        private ulong m_coin;
        private int m_bonusRate;
        private ulong m_totalCoin;

        [Header("- Sound")]
        public JALNEDOR.SFXAudioClipInfo levelUpStartSFX;
        public JALNEDOR.SFXAudioClipInfo levelUpEndSFX;


        Action m_onCompleteCallback;
        bool m_skip;
        /// <summary>
        /// True from Init until ShowPanel is about to start ClosePanel, or until a swipe starts
        /// SkipPanel; once false, OnSwipe does nothing.
        /// </summary>
        bool m_canSkip;
        /// <summary>
        /// Holds ShowPanel only, so OnSwipe can stop it.
        /// </summary>
        private Coroutine m_coroutine;

        void Awake()
        {
            m_goBody.SetActive(false);

            if(m_topUI == null) {
                m_topUI = GetComponentInParent<TopUI>();
            }
        }

        public void Init(LevelUpBonusInfo levelUpInfo, Action onCompleteCallback)
        {
            m_onCompleteCallback = onCompleteCallback;

            m_level = levelUpInfo.level;
            m_coin = levelUpInfo.wasCoin;
            m_bonusRate = levelUpInfo.membershipRatio;
            m_totalCoin = levelUpInfo.totalCoins;
            m_skip = false;
            m_canSkip = true;;

            LogAchievedLevelEvent(m_level.ToString());

            UpdateUI();

            // Starts the body 140 units up so ShowPanel's tween to -60 slides it into view; the
            // first-sibling move puts it first in draw order.
            m_goBody.transform.localPosition = new Vector3(0, 140, 0);
            transform.SetAsFirstSibling();
            m_goBody.SetActive(true);

            m_coroutine = StartCoroutine(ShowPanel());
        }

        void UpdateUI()
        {
            // The "#,#0" format groups thousands and still prints a zero, so 1234567 becomes
            // "1,234,567" and 0 becomes "0".
            m_txtLevel.text = m_level.ToString("#,#0");
            m_txtDefaultCoin.text = m_coin.ToString("#,#0");

            if(Singleton<User>.Instance.membershipGrade.Value == 0)
            {
                m_imgEmblem.sprite = m_emblem[0];
            }
            else
            {
                // Grades 0 and 1 both use the first emblem and grade 3 uses m_emblem[2], so the
                // array needs as many entries as the highest grade.
                m_imgEmblem.sprite = m_emblem[Singleton<User>.Instance.membershipGrade.Value - 1];
            }
            m_imgEmblem.SetNativeSize();

            m_txtBonusRate.text = m_bonusRate.ToString("#,#0");
            m_txtTotalCoin.text = m_totalCoin.ToString("#,#0");

            m_goInitialPanel.SetActive(true);
            m_goInfosPanel.SetActive(false);
        }

        IEnumerator ShowPanel()
        {
            m_goBody.transform.DOLocalMoveY(-60, 0.5f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(levelUpStartSFX.id, levelUpStartSFX.audioClip, volumeScale: 1, delay: 0.3f);
            yield return new WaitForSeconds(1f);

            m_goInfosPanel.SetActive(true);

            // Skipping is turned off before ClosePanel begins, so a later swipe cannot start
            // SkipPanel alongside it.
            yield return new WaitForSeconds(2f);
            m_canSkip = false;
            StartCoroutine(ClosePanel());
        }

        IEnumerator ClosePanel()
        {
            // The countdown works on a local copy, so m_totalCoin keeps the full amount that
            // MoveCoinCoroutine hands to the coin stream.
            long m_TweenCoin = (long)m_totalCoin;
            DOTween.To(() => m_TweenCoin, x => m_TweenCoin = x, 0, 0.5f).OnUpdate(() => {
                m_txtTotalCoin.text = m_TweenCoin.ToString("#,#0");
            });

            yield return StartCoroutine(MoveCoinCoroutine());
            
            m_goBody.transform.DOLocalMoveY(140f, 0.5f);
            yield return new WaitForSeconds(1f);
            Close();
        }

        IEnumerator SkipPanel() 
        {
            m_goInfosPanel.SetActive(true);
            // Reaches the same end state as ShowPanel followed by ClosePanel, but the slide-up
            // starts after a fixed 0.5 second delay instead of waiting for the coin stream.
            m_bodyAnim.SetTrigger("Skip");

            long m_TweenCoin = (long)m_totalCoin;

            DOTween.To(() => m_TweenCoin, x => m_TweenCoin = x, 0, 0.5f).OnUpdate(() => {
                m_txtTotalCoin.text = m_TweenCoin.ToString("#,#0");
            });

            m_goBody.transform.DOLocalMoveY(140, 0.5f).SetDelay(0.5f);

            yield return StartCoroutine(MoveCoinCoroutineFast());
            yield return new WaitForSeconds(1f);
            Close();
        }

        void Close()
        {
            m_goBody.SetActive(false);
            // Init must be given a non-null callback, since it is invoked here directly.
            m_onCompleteCallback();
        }

        IEnumerator MoveCoinCoroutine()
        {
            var isDone = false;
            var bonusCoin = Instantiate(m_bonusCoin.gameObject, m_topUI.transform).GetComponent<CoinStreamController>();
            // The stream carries m_totalCoin from the total-coin text to the collect point; its
            // callback sets isDone, which the loop below checks once per frame.
            bonusCoin.CoinStreamPlay(()=>isDone = true, m_txtTotalCoin.transform.position, m_topUI.collectCoinTr.position, m_totalCoin);

            while (!isDone) yield return null;
        }

        IEnumerator MoveCoinCoroutineFast()
        {
            var isDone = false;
            var bonusCoin = Instantiate(m_bonusCoinFast.gameObject, m_topUI.transform).GetComponent<CoinStreamController>();
            bonusCoin.CoinStreamPlay(()=>isDone = true, m_txtTotalCoin.transform.position, m_topUI.collectCoinTr.position, m_totalCoin);

            while (!isDone) yield return null;
        }

        public void OnSwipe()
        {
            if (!m_canSkip) return;
            m_skip = true;
            m_canSkip = false;
            StopCoroutine(m_coroutine);
            StartCoroutine(SkipPanel());
        }

        public void LogAchievedLevelEvent(string level)
        {
            var parameters = new Dictionary<string, object>();
            parameters["fb_level"] = level;
            Facebook.Unity.FB.LogAppEvent("fb_mobile_level_achieved", parameters: parameters);
        }
    }

}
