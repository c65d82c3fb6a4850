/*
 * Wraps two AudioSources, one for effects and one for background music, with a play call and a
 * stop call for each.
 */
using UnityEngine;
 
public class Slot21_Fx_SoundManager : MonoBehaviour
{
    [SerializeField]
    private AudioSource fx_AudioSource;
    [SerializeField]
    private AudioSource bgm_AudioSource;
 
    public void PlaySfx(AudioClip ac, float volume, float stereoPan, bool bLoop)
    {
        fx_AudioSource.panStereo = stereoPan;

        // Non-looping clips use PlayOneShot, so several can overlap on the same source; a looping
        // clip replaces the source's clip and restarts playback.
        if (bLoop == false)
        {
            fx_AudioSource.PlayOneShot(ac, volume);
        }
        else
        {
            fx_AudioSource.loop = bLoop;
            fx_AudioSource.clip = ac;
            fx_AudioSource.Play();
        }
        
    }
 
    public void PlayBgm(AudioClip ac, float volume)
    {
        bgm_AudioSource.clip = ac;
        bgm_AudioSource.Play();
    }

    public void PauseSfx()
    {
        fx_AudioSource.Stop();
    }

    public void PauseBgm()
    {
        bgm_AudioSource.Stop();
    }
}
