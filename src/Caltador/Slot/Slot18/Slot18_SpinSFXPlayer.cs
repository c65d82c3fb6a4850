/*
 * Plays one looping spin sound with fades: the first PlaySpinSFX starts it from silence, and later
 * calls resume it only after PauseSpinSFX has faded it out. m_IsPlaying gates both calls, so
 * repeated calls in the same state do nothing. LateUpdate mutes it whenever sound is off or time
 * is frozen.
 */
using JALNEDOR.Sound;
using UnityEngine;
using DG.Tweening;
namespace Caltador.Slot.Slot18
{
    public class Slot18_SpinSFXPlayer : MonoBehaviour
    {
        public AudioSource m_SpinSFX;
        Tweener m_FadeTween;
        bool m_IsFirstSpin;
        bool m_IsPlaying;
        void Start()
        {
            m_IsFirstSpin = true;
            m_IsPlaying = false;
        }

        void LateUpdate()
        {
            m_SpinSFX.mute = !Settings.sound || Time.timeScale == 0;
        }

        public void PlaySpinSFX()
        {
            if (m_IsFirstSpin)
            {
				m_IsFirstSpin = false;
                m_IsPlaying = true;
                m_FadeTween = m_SpinSFX.DOFade(GameObjectSingleton<SoundManager>.Instance.FxVolume, 0.6f).OnStart(() => { m_SpinSFX.volume = 0f; });
                m_SpinSFX.Play();
            }
            else
            {
                if (!m_IsPlaying)
				{
					// Kills the running fade, possibly the 2 s fade-out, without completing it, so
					// its OnComplete pause does not fire after the sound resumes.
					m_FadeTween.Kill(false);
                    m_FadeTween = m_SpinSFX.DOFade(GameObjectSingleton<SoundManager>.Instance.FxVolume, 0.6f).OnStart(() => { m_SpinSFX.volume = 0f; });
                    m_SpinSFX.UnPause();
                    m_IsPlaying = true;
                }
            }


        }


        public void PauseSpinSFX()
        {
            if (!m_IsPlaying)
                return;

            m_IsPlaying = false;
            m_FadeTween =  m_SpinSFX.DOFade(0f, 2f).OnComplete(()=> m_SpinSFX.Pause());
        }

    }
}
