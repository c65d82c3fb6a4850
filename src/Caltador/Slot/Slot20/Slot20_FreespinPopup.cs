/*
 * Runs one of three free-spin popups on top of AutoClosePopup: an intro with the awarded spin
 * count, a congratulation counting up the total win, or a completed notice. Init picks the panel
 * by type and starts a coroutine that shows it and plays its sounds. After 0.5 s the coroutine
 * enables the close button and then idles while m_RunPopup is true. Close, reached directly or
 * through OnClickClose, clears that flag and runs the closing sequence for m_CurPopupType. When
 * that sequence finishes, Close hides the body and calls the base Close.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot20
{
    public class Slot20_FreespinPopup : AutoClosePopup
    {
        /// <summary>
        /// Index m_FreePopups and m_FreePopupSFXs, so both arrays need three entries in this order.
        /// </summary>
        const int POPUP_INTRO = 0;
        const int POPUP_CONGRATULATION = 1;
        const int POPUP_COMPLETED = 2;

        const string POPUP_START = "1_Start";
        const string POPUP_END = "2_End";
        public JALNEDOR.SFXAudioClipInfo popupSFX;
        public JALNEDOR.SFXAudioClipInfo popupCloseSFX;

        [SerializeField] GameObject m_GoBody;
        [SerializeField] Animator[] m_FreePopups;

        #region SFX
        [SerializeField]
        SFXAudioClipInfo m_FreeStartSFX;
        [SerializeField]
        SFXAudioClipInfo[] m_FreePopupSFXs;
        [SerializeField]
        SFXAudioClipInfo m_FreeEndSFX;
        [SerializeField]
        SFXAudioClipInfo m_FreeCloseSFX;
        #endregion
        [Space]
        [SerializeField]
        Text m_TxtFreeCount;
        [SerializeField]
        Text m_TxtTotalFreeWinCoin;
        [SerializeField]
        Button m_BtnClose;

        /// <summary>
        /// True while a popup coroutine should keep waiting; Close sets it false.
        /// </summary>
        private bool m_RunPopup = false;
        private Slot20_FreePopupType m_CurPopupType;

        /// <summary>
        /// Starts with the body on but every panel, the close button and both texts hidden, so each
        /// Init only has to turn on what its panel uses.
        /// </summary>
        private void Awake()
        {
            m_GoBody.SetActive(true);
            foreach (Animator ani in m_FreePopups)
            {
                ani.gameObject.SetActive(false);
            }
            m_BtnClose.gameObject.SetActive(false);
            m_TxtFreeCount.gameObject.SetActive(false);
            m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
        }

        /// <summary>
        /// freespinValue is the spin count for INTRO, cast to int, and the total win for
        /// CONGRATULATION; COMPLETED ignores it. Stopping coroutines first ends a popup still
        /// waiting from an earlier Init.
        /// </summary>
        public void Init(ulong freespinValue, Slot20_FreePopupType type, float autoCloseDelay, Action<AutoClosePopup.CloseType> onCloseCallback = null)
        {
            StopAllCoroutines();
            base.Init(autoCloseDelay, onCloseCallback);
            m_TxtTotalFreeWinCoin.text = "0";

            m_CurPopupType = type;

            m_RunPopup = true;

            m_GoBody.SetActive(true);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(popupSFX.id, popupSFX.audioClip);

            switch (type)
            {
                case Slot20_FreePopupType.INTRO:
                    StartCoroutine(FreespinIntro((int)freespinValue));
                    break;
                case Slot20_FreePopupType.CONGRATULATION:
                    StartCoroutine(FreespinCongratulation(freespinValue));
                    break;
                case Slot20_FreePopupType.COMPLETED:
                    StartCoroutine(FreespinCompleted());
                    break;
            }
        }

        /// <summary>
        /// Hides the close button before anything else. The per-type sequence is appended to an
        /// outer one, and the body is hidden and base Close called only when that outer sequence
        /// completes.
        /// </summary>
        public override void Close()
        {
            m_BtnClose.gameObject.SetActive(false);
            Sequence seq = DOTween.Sequence();
            m_RunPopup = false;
            GameObjectSingleton<SoundManager>.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1, 1, 0.25f, 0f, 0f, false, 0.3f);
            switch (m_CurPopupType)
            {
                case Slot20_FreePopupType.INTRO:
                    seq.Append(CloseIntro());
                    break;
                case Slot20_FreePopupType.CONGRATULATION:
                    seq.Append(CloseCongratulation());
                    break;
                case Slot20_FreePopupType.COMPLETED:
                    seq.Append(CloseCompleted());
                    break;
            }
            seq.OnComplete(() =>
            {
                m_GoBody.SetActive(false);
                base.Close();
            });
        }

        private IEnumerator FreespinIntro(int freeSpinCount)
        {
            m_TxtFreeCount.text = freeSpinCount.ToString();

            m_FreePopups[POPUP_INTRO].gameObject.SetActive(true);
            m_TxtFreeCount.gameObject.SetActive(true);

            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeStartSFX.id, m_FreeStartSFX.audioClip);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreePopupSFXs[POPUP_INTRO].id, m_FreePopupSFXs[POPUP_INTRO].audioClip);

            yield return new WaitForSeconds(0.5f);

            m_BtnClose.gameObject.SetActive(true);

            // Ends only when Close clears m_RunPopup or OnClickClose stops all coroutines.
            while (m_RunPopup)
                yield return null;
        }

        /// <summary>
        /// The total counts up from 0 over 0.5 s with group separators; for example, 1234567
        /// becomes 1,234,567 where the culture groups with commas. The close button appears once
        /// the count has run.
        /// </summary>
        private IEnumerator FreespinCongratulation(ulong totalWinCoin)
        {
            m_FreePopups[POPUP_CONGRATULATION].gameObject.SetActive(true);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeEndSFX.id, m_FreeEndSFX.audioClip);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreePopupSFXs[POPUP_CONGRATULATION].id, m_FreePopupSFXs[POPUP_CONGRATULATION].audioClip);
            yield return new WaitForSeconds(0.5f);

            m_TxtTotalFreeWinCoin.gameObject.SetActive(true);

            // A local captured by both tween lambdas, so it stays alive as long as the tween.
            ulong m_TweenWinCoin = 0;
            Tweener tweenCoin = DOTween.To(() => m_TweenWinCoin, x => m_TweenWinCoin = x, totalWinCoin, 0.5f).OnUpdate(() =>
            {
                m_TxtTotalFreeWinCoin.text = m_TweenWinCoin.ToString("#,#0");
            });

            yield return new WaitForSeconds(0.5f);

            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup)
                yield return null;
        }

        private IEnumerator FreespinCompleted()
        {
            m_FreePopups[POPUP_COMPLETED].gameObject.SetActive(true);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeEndSFX.id, m_FreeEndSFX.audioClip);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreePopupSFXs[POPUP_COMPLETED].id, m_FreePopupSFXs[POPUP_COMPLETED].audioClip);
            yield return new WaitForSeconds(0.5f);

            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup)
                yield return null;
        }

        #region Button Event

        /// <summary>
        /// Stops the waiting coroutine and the intro sounds before the shared Close. The start
        /// sound is stopped whichever panel is open.
        /// </summary>
        public void OnClickClose()
        {
            StopAllCoroutines();
            GameObjectSingleton<SoundManager>.Instance.StopFX(m_FreeStartSFX.id, true, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.StopFX(m_FreePopupSFXs[POPUP_INTRO].id, false, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeCloseSFX.id, m_FreeCloseSFX.audioClip);

            Close();
        }

        /// <summary>
        /// Fires the intro panel's End trigger through the Append helper with 0.5, and deactivates
        /// the panel only when this sequence completes.
        /// </summary>
        private Sequence CloseIntro()
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_INTRO].SetTrigger("End");
            });

            seq.OnComplete(() =>
            {
                m_FreePopups[POPUP_INTRO].gameObject.SetActive(false);
            });

            return seq;
        }

        /// <summary>
        /// Also resets the win text to 0 and hides it, so the next congratulation starts from a
        /// blank total.
        /// </summary>
        private Sequence CloseCongratulation()
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_CONGRATULATION].SetTrigger("End");
            });

            seq.OnComplete(() =>
            {
                m_TxtTotalFreeWinCoin.text = "0";
                m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
                m_FreePopups[POPUP_CONGRATULATION].gameObject.SetActive(false);
            });

            return seq;
        }

        private Sequence CloseCompleted()
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_COMPLETED].SetTrigger("End");
            });

            seq.OnComplete(() =>
            {
                m_FreePopups[POPUP_COMPLETED].gameObject.SetActive(false);
            });

            return seq;
        }
        #endregion
    }
}
