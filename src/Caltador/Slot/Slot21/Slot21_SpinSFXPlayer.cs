/*
 * Keeps one spin sound that fades in when spinning starts, fades out and pauses when it stops, and
 * resumes from the paused position on the next spin. m_IsPlaying holds the intended state, so
 * PlaySpinSFX does nothing while already playing and PauseSpinSFX does nothing while already
 * paused.
 */
using DG.Tweening;
using JALNEDOR.Sound;
using UnityEngine;

namespace Caltador.Slot.Slot21
{
    public class Slot21_SpinSFXPlayer : MonoBehaviour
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

        private void LateUpdate()
        {
            // Recomputed every frame: muted when the sound setting is off or when time scale is 0.
            m_SpinSFX.mute = !Settings.sound;
            m_SpinSFX.mute = m_SpinSFX.mute || (Time.timeScale == 0);
        }

        public void PlaySpinSFX()
        {
            if (m_IsFirstSpin)
            {
                m_IsFirstSpin = false;
                m_IsPlaying = true;

                // Only the first call uses Play; later calls resume with UnPause.
                m_FadeTween = m_SpinSFX.DOFade(SoundManager.Instance.FxVolume, 0.6f).OnStart(() => { m_SpinSFX.volume = 0f; });

                m_SpinSFX.Play();
            }
            else
            {
                if (!m_IsPlaying)
                {
                    // Killing the pending fade cancels a fade-out still in progress, so its
                    // OnComplete Pause does not fire after the sound resumes.
                    m_FadeTween.Kill();

                    m_FadeTween = m_SpinSFX.DOFade(SoundManager.Instance.FxVolume, 0.6f).OnStart(() => { m_SpinSFX.volume = 0f; });
                    m_SpinSFX.UnPause();

                    m_IsPlaying = true;
                }
                else
                {
                    return;
                }
            }
        }

        public void PauseSpinSFX()
        {
            if (!m_IsPlaying) return;

            // The flag flips at once, so a PlaySpinSFX call during the 2-second fade-out resumes
            // the sound.
            m_IsPlaying = false;
            m_FadeTween = m_SpinSFX.DOFade(0f, 2f).OnComplete(() => { m_SpinSFX.Pause(); });
        }

    }
}
