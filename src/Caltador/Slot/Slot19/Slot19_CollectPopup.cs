/*
 * A popup that shows one of several collect panels for a set time and then closes itself. Init
 * clears any earlier run, shows the body and starts a coroutine. The coroutine shows the chosen
 * panel, waits out the delay, reports through the callback, and then plays a half-second close
 * before calling Close.
 */
using System;
using System.Collections;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using UnityEngine;

namespace Caltador.Slot.Slot19
{
    public class Slot19_CollectPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField] private GameObject m_GoBody;
        [SerializeField] private GameObject[] m_CollectPopups;
        public SFXAudioClipInfo popupSFX;
        public SFXAudioClipInfo popupCloseSFX;

        private int m_CurPopupIndex;
        private Action m_onCloseCallback;

        /// <summary>
        /// Stopping the coroutines keeps a previous run's timer from closing a popup that has just
        /// been reopened.
        /// </summary>
        private void Release()
        {
            StopAllCoroutines();

            m_GoBody.SetActive(false);
            foreach (var go in m_CollectPopups)
            {
                go.SetActive(false);
            }
        }

        public void Init(int popupIndex, float autoCloseDelay, Action onCloseCallback = null)
        {
            Release();
            base.Init();

            m_onCloseCallback = onCloseCallback;
            // The index is read again in ClosePopup, so it must stay unchanged until the close
            // finishes.
            m_CurPopupIndex = popupIndex;
            m_GoBody.SetActive(true);

            GameObjectSingleton<SoundManager>.Instance.PlayFX(popupSFX.id, popupSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);

            StartCoroutine(PopupAnimation(autoCloseDelay));
        }

        private IEnumerator PopupAnimation(float autoCloseDelay)
        {
            m_CollectPopups[m_CurPopupIndex].SetActive(true);

            yield return new WaitForSeconds(autoCloseDelay);

            // The callback fires before the 0.5 s close, so a caller waiting on it resumes while
            // the popup is still closing.
            if (m_onCloseCallback != null)
            {
                m_onCloseCallback();
            }

            yield return StartCoroutine(ClosePopup());
        }

        private IEnumerator ClosePopup()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);

            yield return new WaitForSeconds(0.5f);

            m_CollectPopups[m_CurPopupIndex].SetActive(false);
            m_GoBody.SetActive(false);

            Close();
        }
    }
}
