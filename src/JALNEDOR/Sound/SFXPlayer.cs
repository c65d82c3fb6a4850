using UnityEngine;

namespace JALNEDOR.Sound
{
    /// <summary>
    /// A sound effect set on the object; Play plays it through the SoundManager.
    /// </summary>
    public class SFXPlayer : MonoBehaviour
    {
        public SFXAudioClipInfo sfx = new SFXAudioClipInfo();
        public float volumeScale = 1f;

        public void Play()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(sfx.id, sfx.audioClip, volumeScale);
        }
    }
}
