/*
 * Init picks the body for the tier and starts a coroutine that tweens a local counter from 0 to
 * the win over m_CoinUpDuration, then waits one more second and closes. Close is reached by that
 * timer or by OnClickSkip. It stops the coroutine and the tween, writes the full amount, closes
 * the base popup, then runs the callback.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot
{
    /// <summary>
    /// The common big-win popup: shows the tier's body, counts the coins up, then closes by itself
    /// or when skipped, and calls back after closing.
    /// </summary>
    public class SlotWinPopup : JALNEDOR.Popup.Popup
    {
        /// <summary>One body per tier from BIGWIN on, in WinType order.</summary>
        [SerializeField] private GameObject[] m_WinTypeBodies;
        [SerializeField] private Text m_WinCoinText;
        [SerializeField] private float m_CoinUpDuration = 2f;

        private ulong m_WinCoin;
        private Action m_OnCloseCallback;
        private Tweener m_CoinTween;

        public void Init(ulong winCoin, WinType winType, Action onCloseCallback = null)
        {
            base.Init();
            m_WinCoin = winCoin;
            m_OnCloseCallback = onCloseCallback;

            for (int i = 0; i < m_WinTypeBodies.Length; i++)
            {
                // WinType NONE is 0, so BIGWIN (1) shows body 0, and NONE matches no index and
                // hides every body.
                m_WinTypeBodies[i].SetActive(i == (int)winType - 1);
            }

            StartCoroutine(ShowCoroutine());
        }

        private IEnumerator ShowCoroutine()
        {
            ulong shown = 0;
            m_WinCoinText.text = "0";
            m_CoinTween = DOTween.To(() => shown, x => shown = x, m_WinCoin, m_CoinUpDuration)
                .OnUpdate(() => m_WinCoinText.text = shown.ToString("#,#0"));
            // With the default 2 seconds the popup closes 3 seconds after Init, one second after
            // the count ends.
            yield return new WaitForSeconds(m_CoinUpDuration + 1f);
            Close();
        }

        public void OnClickSkip()
        {
            Close();
        }

        public override void Close()
        {
            StopAllCoroutines();
            if (m_CoinTween != null)
            {
                m_CoinTween.Kill();
                m_CoinTween = null;
            }
            m_WinCoinText.text = m_WinCoin.ToString("#,#0");

            base.Close();

            // The callback is cleared before it runs, so a second Close, such as a skip after the
            // timer, cannot call it again.
            Action callback = m_OnCloseCallback;
            m_OnCloseCallback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
