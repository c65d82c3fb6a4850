/*
 * Controls one spin sound source across spins. The first play starts it with a fade to the effects
 * volume, later plays resume it from pause or just restart the fade, and StopSpinSFX resets it so
 * the next play starts over. m_IsPlaying tracks the pause state, not volume, so a faded-out sound
 * still counts as playing.
 */
using JALNEDOR.Sound;
using DG.Tweening;
using UnityEngine;

namespace Caltador.Slot.Slot22
{
    public class Slot22_SpinSFXPlayer : MonoBehaviour
    {
        public AudioSource m_SpinSFX;
        private Tweener m_FadeTween;

        private bool m_IsFirstSpin;
        private bool m_IsPlaying;

        private void Start()
        {
            m_IsFirstSpin = true;
            m_IsPlaying = false;
        }

        public void PlaySpinSFX()
        {
            if (m_IsFirstSpin)
            {
                m_IsFirstSpin = false;
                m_IsPlaying = true;

                m_FadeTween = m_SpinSFX.DOFade(SoundManager.Instance.FxVolume, 0.6f);
                m_SpinSFX.Play();
            }
            else
            {
                if (!m_IsPlaying)
                {
                    // The running fade is killed before a new one starts, so two fades never drive
                    // the volume at once.
                    m_FadeTween.Kill();
                    m_FadeTween = m_SpinSFX.DOFade(SoundManager.Instance.FxVolume, 0.6f);
                    m_SpinSFX.UnPause();
                    m_IsPlaying = true;
                }
                else
                {
                    m_FadeTween.Kill();
                    m_FadeTween = m_SpinSFX.DOFade(SoundManager.Instance.FxVolume, 0.6f);
                }
            }
        }

        public void PauseSpinSFX()
        {
            if (m_IsPlaying)
            {
                m_IsPlaying = false;
                m_SpinSFX.Pause();
            }
        }

        public void ResumeSpinSFX()
        {
            if (!m_IsPlaying)
            {
                m_IsPlaying = true;
                m_SpinSFX.UnPause();
            }
        }

        public void FadeOutSpinSFX()
        {
            m_FadeTween.Kill();
            // Fades to silence over 2 seconds without pausing or stopping, so a later PlaySpinSFX
            // fades it back up.
            m_FadeTween = m_SpinSFX.DOFade(0, 2);
        }

        public void StopSpinSFX()
        {
            m_SpinSFX.Stop();
            m_IsPlaying = false;
            m_IsFirstSpin = true;
        }
    }

}
