/*
 * Switches a breath effect between showing its main and smoke particles and showing its disappear
 * effect. Both clips play through one AudioSource: the breath clip as its main clip and the
 * explosion as a one-shot.
 */
using UnityEngine;

public class Slot20_Breath : MonoBehaviour
{
    [SerializeField] GameObject mainParticle;
    [SerializeField] GameObject smokeParticle;
    [SerializeField] GameObject disappearEffect;
    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip breathSfx;
    [SerializeField] AudioClip explosionSfx;
    public void ShowBreath()
    {
        disappearEffect.SetActive(false);
        mainParticle.SetActive(true);
        smokeParticle.SetActive(true);
    }

    public void DisableBreath()
    {
        mainParticle.SetActive(false);
        smokeParticle.SetActive(false);
        disappearEffect.SetActive(true);
    }

    public void PlayBreathEffectSFX()
    {
        audioSource.clip = breathSfx;
        audioSource.Play();
    }

    public void PlayBreathExplosionSfx()
    {
        audioSource.clip = explosionSfx;
        audioSource.PlayOneShot(explosionSfx);
    }
}
