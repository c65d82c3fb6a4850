/*
 * Auto-closing popup for free spins with three panels: an intro, a congratulation that counts up
 * the total free-spin win, and a completion notice. Init resets the base auto-close, records the
 * type and starts that panel's coroutine. The coroutine shows the panel with its sound, enables
 * the close button after 0.5 s, then idles until m_RunPopup is cleared. Close, reached from the
 * button through OnClickClose, plays the close sound and runs the close sequence for the type set
 * by the last Init. When that sequence ends it hides the body and calls base.Close.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using Caltador.Slot;

namespace Caltador.Slot.Slot22
{
    public class Slot22_FreespinPopup : AutoClosePopup
    {
        /// <summary>
        /// Indices into both m_FreePopups and m_FreePopupSFXs, so each array needs at least three
        /// entries.
        /// </summary>
        private const int POPUP_INTRO           = 0;
        private const int POPUP_CONGRATULATION  = 1;
        private const int POPUP_COMPLETED       = 2;

        private const string POPUP_START        = "1_Start";
        private const string POPUP_END          = "2_End";

        [SerializeField]
        private GameObject m_GoBody;

        [SerializeField]
        private Animator[]  m_FreePopups;


        [SerializeField]
        private SFXAudioClipInfo[] m_FreePopupSFXs;
        [SerializeField]
        private SFXAudioClipInfo m_freeOutCoinSFX;

        [SerializeField]
        private SFXAudioClipInfo m_skipSFX;

        public SFXAudioClipInfo popupCloseSFX;

        [Space]
        [SerializeField]
        private Transform   m_imgYouWin;
        [SerializeField]
        private Text        m_TxtTotalFreeWinCoin;
        [SerializeField]
        private Button      m_BtnClose;

        /// <summary>
        /// True while a panel is open; the panel's coroutine loops until Close clears it.
        /// </summary>
        private bool                m_RunPopup;
        FreePopupType               m_CurPopupType;

        private void Awake()
        {
            m_GoBody.SetActive(false);

            foreach (var item in m_FreePopups)
            {
                item.gameObject.SetActive(false);
            }

            m_BtnClose.gameObject.SetActive(false);
            m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
        }

        public void Init(ulong freespinValue, FreePopupType type, float autoCloseDelay, Action<AutoClosePopup.CloseType> onCloseCallback = null)
        {
            // Stops any previous panel coroutine, so a reopened cached popup does not run two.
            StopAllCoroutines();

            base.Init(autoCloseDelay, onCloseCallback);

            // Reset so the congratulation count-up never starts from an old value.
            m_TxtTotalFreeWinCoin.text = "0";

            m_CurPopupType = type;
            m_RunPopup = true;
            m_GoBody.SetActive(true);
            switch (type)
            {
                case FreePopupType.INTRO:
                    StartCoroutine(FreespinIntro((int)freespinValue));
                    break;
                case FreePopupType.CONGRATULATION:
                    // For CONGRATULATION, freespinValue is the total win in coins, not a spin
                    // count.
                    StartCoroutine(FreespinCongratulation(freespinValue));
                    break;
                case FreePopupType.COMPLETED:
                    StartCoroutine(FreespinCompleted());

                    break;

            }
        }

        public override void Close()
        {
            m_BtnClose.gameObject.SetActive(false);

            var sequence = DOTween.Sequence();
            m_RunPopup = false;

            var soundManager = GameObjectSingleton<SoundManager>.Instance;
            soundManager.PlayFX( popupCloseSFX.id, popupCloseSFX.audioClip, 1f, 1, 0.25f, 0f, 0f, false, 0.3f);

            switch (m_CurPopupType)
            {
                case FreePopupType.INTRO:
                    sequence.Append(CloseIntro());
                    break;
                case FreePopupType.CONGRATULATION:
                    sequence.Append(CloseCongratulation());
                    break;
                case FreePopupType.COMPLETED:
                    sequence.Append(CloseCompleted());
                    break;

            }
            // The body is hidden and base.Close called only after the panel's close sequence
            // finishes.
            sequence.OnComplete(() => { m_GoBody.SetActive(false); base.Close(); });

    
        }

        private IEnumerator FreespinIntro(int freeSpinCount)
        {
            m_FreePopups[POPUP_INTRO].gameObject.SetActive(true);

            var soundManager = GameObjectSingleton<SoundManager>.Instance;
            soundManager.PlayFX( m_FreePopupSFXs[POPUP_INTRO].id, m_FreePopupSFXs[POPUP_INTRO].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(0.5f);

            m_BtnClose.gameObject.SetActive(true);

            // Keeps the coroutine alive until Close clears m_RunPopup or OnClickClose stops it.
            while (m_RunPopup == true)
            {
                yield return null;
            }
        }

        private IEnumerator FreespinCongratulation(ulong totalWinCoin)
        {
            // Amounts of 1,000,000,000 and up (ten digits or more) use font 18 and slightly higher
            // positions; smaller amounts use font 22.
            if(totalWinCoin >= 1000000000)
            {
                m_imgYouWin.localPosition = new Vector2( 0f, 53f);
                m_TxtTotalFreeWinCoin.transform.localPosition = new Vector2( 0f, -42);
                m_TxtTotalFreeWinCoin.fontSize = 18;
              
            }
            else
            {
                m_imgYouWin.localPosition = new Vector2( 0f, 56f);
                m_TxtTotalFreeWinCoin.transform.localPosition = new Vector2( 0f, -44);
                m_TxtTotalFreeWinCoin.fontSize = 22;
            }



            m_FreePopups[POPUP_CONGRATULATION].gameObject.SetActive(true);

            var soundManager = GameObjectSingleton<SoundManager>.Instance;
            soundManager.PlayFX( m_FreePopupSFXs[POPUP_CONGRATULATION].id, m_FreePopupSFXs[POPUP_CONGRATULATION].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(0.5f);

            m_TxtTotalFreeWinCoin.gameObject.SetActive(true);

            ulong m_TweenWinCoin = 0;

            // Counts from 0 to totalWinCoin over 0.5 s and formats each step with group
            // separators. For example, 1234567 becomes "1,234,567" and 0 stays "0". The close
            // button appears as the count ends.
            var tweenCoin = DOTween.To(() => m_TweenWinCoin, x => m_TweenWinCoin = x, totalWinCoin, 0.5f)
            .OnStart(() =>
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX( m_freeOutCoinSFX.id, m_freeOutCoinSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            })
            .OnUpdate(() => { m_TxtTotalFreeWinCoin.text = m_TweenWinCoin.ToString("#,#0"); });

            yield return new WaitForSeconds(0.5f);
            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup == true)
            {
                yield return null;
            }
        }

        private IEnumerator FreespinCompleted()
        {
            m_FreePopups[POPUP_COMPLETED].gameObject.SetActive(true);

            var soundManager = GameObjectSingleton<SoundManager>.Instance;
            soundManager.PlayFX( m_FreePopupSFXs[POPUP_COMPLETED].id, m_FreePopupSFXs[POPUP_COMPLETED].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            yield return new WaitForSeconds(0.5f);
            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup == true)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Stopping coroutines first ends the wait loop and any pending button reveal. Only the
        /// intro panel's sound is stopped by id, whatever panel is open; then the skip sound and
        /// Close's own close sound both play.
        /// </summary>
        public void OnClickClose()
        {

            StopAllCoroutines ();
            var soundManager = GameObjectSingleton<SoundManager>.Instance;
            soundManager.StopFX( m_FreePopupSFXs[POPUP_INTRO].id, false, 0.3f);

            soundManager.PlayFX( m_skipSFX.id, m_skipSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            Close();
        }

        private Sequence CloseIntro()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(0.5f, () => { m_FreePopups[POPUP_INTRO].SetTrigger("End"); });
            sequence.OnComplete(() => m_FreePopups[POPUP_INTRO].gameObject.SetActive(false));
            return sequence;
        }

        /// <summary>
        /// Besides hiding the panel, resets and hides the win text for the next opening.
        /// </summary>
        private Sequence CloseCongratulation()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(0.5f, () => { m_FreePopups[POPUP_CONGRATULATION].SetTrigger("End"); });
            sequence.OnComplete(
                () => 
                {
                    m_TxtTotalFreeWinCoin.text = "0";
                    m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
                    m_FreePopups[POPUP_CONGRATULATION].gameObject.SetActive(false);
                });
            return sequence;
        }

        private Sequence CloseCompleted()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append( 0.5f, () => { m_FreePopups[POPUP_COMPLETED].SetTrigger("End"); });
            sequence.OnComplete(() => m_FreePopups[POPUP_COMPLETED].gameObject.SetActive(false));
            return sequence;
        }

    }
}
