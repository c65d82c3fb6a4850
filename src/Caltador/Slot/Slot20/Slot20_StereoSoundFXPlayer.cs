/*
 * Plays symbol sound effects through AudioSources chosen by index, applying a stereo pan and the
 * effects volume from SoundManager before each play. Scene code reaches it through the static
 * Instance field.
 */
using UnityEngine;

namespace Caltador.Slot.Slot20
{
    public class Slot20_StereoSoundFXPlayer : MonoBehaviour
    {
        [SerializeField]
        private AudioSource[]        symbolSpinSFX;
        [SerializeField]
        private AudioSource[]        symbolExplosionSFX;
        [SerializeField]
        private AudioSource[]        alterLightSFX;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; with more than one instance, the last to wake is
        /// used.
        /// </summary>
        public static Slot20_StereoSoundFXPlayer Instance;
        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// The volume is read from SoundManager on every play, so a change to the effects volume
        /// applies to the next sound; the index must be within the array.
        /// </summary>
        public void PlaySymbolSpinSFX(int sfxIndex, float pan)
        {
            symbolSpinSFX[sfxIndex].volume = GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.FxVolume;
            symbolSpinSFX[sfxIndex].panStereo = pan;
            // PlayOneShot lets new plays overlap sounds still playing on the same source.
            symbolSpinSFX[sfxIndex].PlayOneShot(symbolSpinSFX[sfxIndex].clip);
        }
        
        public void PlaySymbolExplosionSFX(int sfxIndex, float pan)
        {
            symbolExplosionSFX[sfxIndex].volume = GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.FxVolume;
            symbolExplosionSFX[sfxIndex].panStereo = pan;
            symbolExplosionSFX[sfxIndex].PlayOneShot(symbolExplosionSFX[sfxIndex].clip);
        }

        public void PlayAlterLightSFX(int sfxIndex, float pan)
        {
            alterLightSFX[sfxIndex].volume = GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.FxVolume;
            alterLightSFX[sfxIndex].panStereo = pan;
            alterLightSFX[sfxIndex].PlayOneShot(alterLightSFX[sfxIndex].clip);
        }
    }
}
