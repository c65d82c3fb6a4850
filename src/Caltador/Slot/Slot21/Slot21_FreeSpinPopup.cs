/*
 * Shows one of four free-spin popups (intro, congratulation, completed, retrigger), each a Spine
 * animation in m_FreePopups chosen by the index constants below. Init stops any running display,
 * resets the win text and starts the coroutine for the given type. That coroutine plays start then
 * idle, plays its sound, reveals the close button after half a second and waits while m_RunPopup
 * is true. Close clears m_RunPopup, plays the close sound and runs the close sequence for
 * m_CurPopupType; the body is hidden and the base Close called only when that sequence completes.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot21
{
    public class Slot21_FreeSpinPopup : AutoClosePopup
    {
        /// <summary>
        /// Positions in m_FreePopups, and for the last three types also in m_FreePopupSFXs; the
        /// arrays must hold entries at these positions in this order.
        /// </summary>
        const int POPUP_INTRO = 0;
        const int POPUP_CONGRATULATION = 1;
        const int POPUP_COMPLETED = 2;
        const int POPUP_RETRIGGER = 3;
        const string POPUP_START = "1_Start";
        const string POPUP_END = "2_End";

        [SerializeField]
        private GameObject m_GoBody;
        [SerializeField]
        private SkeletonAnimation[] m_FreePopups;
        [SerializeField]
        private SFXAudioClipInfo m_FreeStartSFX;
        [SerializeField]
        private SFXAudioClipInfo[] m_FreePopupSFXs;
        [SerializeField]
        private SFXAudioClipInfo m_FreeEndSFX;
        [SerializeField]
        private SFXAudioClipInfo m_FreeCloseSFX;

        public SFXAudioClipInfo popupSFX;
        public SFXAudioClipInfo popupCloseSFX;

        [Space]
        [SerializeField]
        private Text m_TxtFreeCount;
        [SerializeField]
        private Text m_TxtTotalFreeWinCoin;
        [SerializeField]
        private Button m_BtnClose;

        /// <summary>
        /// True from Init until Close; the popup coroutines loop on it, so Close is what lets them
        /// end.
        /// </summary>
        private bool m_RunPopup = false;
        private Slot21_FreePopupType m_CurPopupType;

        private void Awake()
        {
            // Every popup animation, the close button and the win text start hidden; the coroutine
            // for the requested type turns on only what it needs.
            m_GoBody.SetActive(true);
            foreach (SkeletonAnimation popup in m_FreePopups)
                popup.gameObject.SetActive(false);
            m_BtnClose.gameObject.SetActive(false);
            m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
        }

        public void Init(ulong totalWinCoin, Slot21_FreePopupType type, float autoCloseDelay, System.Action<CloseType> onCloseCallback = null)
        {
            // Stops a previous popup's coroutine first so it does not keep running alongside the
            // new one.
            StopAllCoroutines();
            base.Init(autoCloseDelay, onCloseCallback);
            // Reset so the congratulation count visibly starts from zero.
            m_TxtTotalFreeWinCoin.text = "0";
            m_CurPopupType = type;
            m_RunPopup = true;
            m_GoBody.SetActive(true);
            switch (type)
            {
                case Slot21_FreePopupType.INTRO:
                    StartCoroutine(FreespinIntro());
                    break;
                case Slot21_FreePopupType.CONGRATULATION:
                    StartCoroutine(FreespinCongratulation(totalWinCoin));
                    break;
                case Slot21_FreePopupType.COMPLETED:
                    StartCoroutine(FreespinCompleted());
                    break;
                case Slot21_FreePopupType.RETRIGGER:
                    StartCoroutine(FreespinRetrigger());
                    break;
            }
        }

        public override void Close()
        {
            
            m_BtnClose.gameObject.SetActive(false);

            // The per-type close tween is appended here, so the end animation plays before the
            // body is hidden and base.Close runs in OnComplete.
            Sequence closeSeq = DOTween.Sequence();
            m_RunPopup = false;

            SoundManager.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1f, 1, 0.15f, 0f, 0f, false, 0.3f);
            switch (m_CurPopupType)
            {
                case Slot21_FreePopupType.INTRO:
                    closeSeq.Append(CloseIntro());
                    break;
                case Slot21_FreePopupType.CONGRATULATION:
                    closeSeq.Append(CloseCongratulation());
                    break;
                case Slot21_FreePopupType.COMPLETED:
                    closeSeq.Append(CloseCompleted());
                    break;
                case Slot21_FreePopupType.RETRIGGER:
                    closeSeq.Append(CloseRetrigger());
                    break;
            }

            closeSeq.OnComplete(() =>
            {
                m_GoBody.SetActive(false);
                base.Close();
            });

        }

        IEnumerator FreespinIntro()
        {
            m_FreePopups[POPUP_INTRO].gameObject.SetActive(true);
            m_FreePopups[POPUP_INTRO].Initialize(true);
            m_FreePopups[POPUP_INTRO].state.SetAnimation(0, "start", false);
            // Idle is queued after start with a 3-second delay and does not loop; the other three
            // popup coroutines use the same start and idle sequence.
            m_FreePopups[POPUP_INTRO].state.AddAnimation(0, "idle", false, 3f);

            SoundManager.Instance.PlayFX(m_FreeStartSFX.id, m_FreeStartSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(0.5f);

            m_BtnClose.gameObject.SetActive(true);

            // Keeps the coroutine alive until Close clears m_RunPopup; OnClickClose stops it
            // directly instead.
            while (m_RunPopup)
                yield return null;
        }

        IEnumerator FreespinCongratulation(ulong totalWinCoin)
        {
            m_FreePopups[POPUP_CONGRATULATION].gameObject.SetActive(true);
            m_FreePopups[POPUP_CONGRATULATION].Initialize(true);
            m_FreePopups[POPUP_CONGRATULATION].state.SetAnimation(0, "start", false);
            m_FreePopups[POPUP_CONGRATULATION].state.AddAnimation(0, "idle", false, 3f);

            // The intro plays m_FreeStartSFX, while the other types read their sound from
            // m_FreePopupSFXs at the same index as their animation.
            SoundManager.Instance.PlayFX(m_FreePopupSFXs[POPUP_CONGRATULATION].id, m_FreePopupSFXs[POPUP_CONGRATULATION].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(0.5f);

            m_TxtTotalFreeWinCoin.gameObject.SetActive(true);
            // Counts from 0 up to totalWinCoin over 0.5 s; the "#,#0" format groups digits with
            // the current culture's separator, so 1234567 shows as 1,234,567 and 0 shows as 0.
            ulong m_TweenWinCoin = 0;
            DOTween.To(() => m_TweenWinCoin, delegate (ulong x)
            {
                m_TweenWinCoin = x;
            }, totalWinCoin, 0.5f).OnUpdate(delegate
            {
                m_TxtTotalFreeWinCoin.text = m_TweenWinCoin.ToString("#,#0");
            });

            yield return new WaitForSeconds(0.5f);

            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup)
                yield return null;
        }

        IEnumerator FreespinCompleted()
        {
            m_FreePopups[POPUP_COMPLETED].gameObject.SetActive(true);
            m_FreePopups[POPUP_COMPLETED].Initialize(true);
            m_FreePopups[POPUP_COMPLETED].state.SetAnimation(0, "start", false);
            m_FreePopups[POPUP_COMPLETED].state.AddAnimation(0, "idle", false, 3f);

            SoundManager.Instance.PlayFX(m_FreePopupSFXs[POPUP_COMPLETED].id, m_FreePopupSFXs[POPUP_COMPLETED].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(0.5f);

            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup)
                yield return null;
        }

        IEnumerator FreespinRetrigger()
        {
            m_FreePopups[POPUP_RETRIGGER].gameObject.SetActive(true);
            m_FreePopups[POPUP_RETRIGGER].Initialize(true);
            m_FreePopups[POPUP_RETRIGGER].state.SetAnimation(0, "start", false);
            m_FreePopups[POPUP_RETRIGGER].state.AddAnimation(0, "idle", false, 3f);

            SoundManager.Instance.PlayFX(m_FreePopupSFXs[POPUP_RETRIGGER].id, m_FreePopupSFXs[POPUP_RETRIGGER].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(0.5f);

            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup)
                yield return null;
        }

        /// <summary>
        /// Stops the popup coroutine and the intro sound before calling Close, which plays
        /// popupCloseSFX as well, so a button close plays both close sounds.
        /// </summary>
        public void OnClickClose()
        {
            StopAllCoroutines();
            SoundManager.Instance.StopFX(m_FreeStartSFX.id, true, 0.3f);
            SoundManager.Instance.PlayFX(m_FreeCloseSFX.id, m_FreeCloseSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            Close();
        }

        #region ClosePopup

        /// <summary>
        /// Each Close builder returns a sequence that switches its popup's skeleton to end and, on
        /// completion, deactivates that skeleton so it stays hidden until its type is shown again.
        /// </summary>
        Sequence CloseIntro()
        {
            Sequence closeSeq = DOTween.Sequence();

            closeSeq.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_INTRO].state.SetAnimation(0, "end", false);
            });

            closeSeq.OnComplete(() =>
            {
                m_FreePopups[POPUP_INTRO].gameObject.SetActive(false);
            });

            return closeSeq;
        }

        Sequence CloseCongratulation()
        {
            Sequence closeSeq = DOTween.Sequence();

            closeSeq.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_CONGRATULATION].state.SetAnimation(0, "end", false);
                // The win text is hidden here and again in OnComplete, where it is also reset to 0
                // for the next congratulation.
                m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
            });

            closeSeq.OnComplete(() =>
            {
                m_TxtTotalFreeWinCoin.text = "0";
                m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
                m_FreePopups[POPUP_CONGRATULATION].gameObject.SetActive(false);
            });

            return closeSeq;
        }

        Sequence CloseCompleted()
        {
            Sequence closeSeq = DOTween.Sequence();

            closeSeq.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_COMPLETED].state.SetAnimation(0, "end", false);
            });

            closeSeq.OnComplete(() =>
            {
                m_FreePopups[POPUP_COMPLETED].gameObject.SetActive(false);
            });

            return closeSeq;
        }

        Sequence CloseRetrigger()
        {
            Sequence closeSeq = DOTween.Sequence();

            closeSeq.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_RETRIGGER].state.SetAnimation(0, "end", false);
            });

            closeSeq.OnComplete(() =>
            {
                m_FreePopups[POPUP_RETRIGGER].gameObject.SetActive(false);
            });

            return closeSeq;
        }

        #endregion

    }

}
