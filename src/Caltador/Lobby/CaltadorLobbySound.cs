/*
 * Plays the lobby's four configured interface sounds through the shared SoundManager and keeps one
 * surviving instance. Awake either adopts the object as Instance and detaches it to survive scene
 * loads, or destroys a later copy. OnDestroy releases Instance only for the object holding it.
 */
using JALNEDOR;
using JALNEDOR.Sound;
using UnityEngine;

namespace Caltador.Lobby
{
    /// <summary>
    /// The lobby's interface sounds (button, collect, coin, coin stream). The first one made stays
    /// across scenes and is Instance; Instance is null until a lobby has made one.
    /// </summary>
    public class CaltadorLobbySound : MonoBehaviour
    {
        public static CaltadorLobbySound Instance { get; private set; }

        [SerializeField]
        SFXAudioClipInfo m_ButtonInfoSFX = new SFXAudioClipInfo();
        [SerializeField]
        SFXAudioClipInfo m_ButtonCollectSFX = new SFXAudioClipInfo();
        [SerializeField]
        SFXAudioClipInfo m_CoinGetSFX = new SFXAudioClipInfo();
        [SerializeField]
        SFXAudioClipInfo m_CoinStreamStartSFX = new SFXAudioClipInfo();

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                // A later lobby's copy removes its whole object, so the existing effect settings
                // stay in use.
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // DontDestroyOnLoad applies only to root objects, so the object is detached from its
            // parent first.
            transform.SetParent(null, false);
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            // A destroyed duplicate must not clear the surviving instance.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void PlayButtonInfoSFX(float volume = 1f)
        {
            Play(m_ButtonInfoSFX, volume);
        }

        public void PlayButtonCollectSFX()
        {
            Play(m_ButtonCollectSFX, 1f);
        }

        public void PlayCoinGetSFX()
        {
            Play(m_CoinGetSFX, 1f);
        }

        public void PlayCoinStreamStartSFX()
        {
            Play(m_CoinStreamStartSFX, 1f);
        }

        void Play(SFXAudioClipInfo sfx, float volume)
        {
            // Every Play* method passes its clip's id and clip here; only the info button's volume
            // can differ from 1.
            GameObjectSingleton<SoundManager>.Instance.PlayFX(sfx.id, sfx.audioClip, volume);
        }
    }
}
