/*
 * Plays a reel spin sound effect through the shared SoundManager, driven by the OnReady and OnEnd
 * messages that the ReelController on this GameObject sends. The sound starts when reel 0 is ready
 * and stops when the last reel ends. Starting and stopping use the same id, so the stop reaches
 * the sound that was started.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(ReelController))]
    public class ReelSound : MonoBehaviour
    {
        public enum PlayType
        {
            RANDOM,
            SEQUENCE
        }

        [Header("- Spin SFX")]
        public PlayType playType;
        public List<AudioClip> audioClipList;
        public string id = "reel_spin_sound_id_by_auto_generate";

        /// <summary>
        /// Starts at -1, so SEQUENCE plays clip 0 first; with three clips the order is 0, 1, 2, 0.
        /// RANDOM picks any clip and may repeat one.
        /// </summary>
        int m_currentPlayIndex = -1;

        void OnReady(int reelIndex)
        {
            if (reelIndex == 0 && audioClipList.Count > 0)
            {
                PlaySpinSFX();
            }
        }

        void OnEnd(int reelIndex)
        {
            var reelController = GetComponentInParent<ReelController>();
            if (reelIndex == reelController.GetCount() - 1)
            {
                StopSpinSFX();
            }
        }

        void PlaySpinSFX()
        {
            if (playType == PlayType.RANDOM)
            {
                m_currentPlayIndex = Random.Range(0, audioClipList.Count);
            }
            else if (playType == PlayType.SEQUENCE)
            {
                m_currentPlayIndex++;
                m_currentPlayIndex = m_currentPlayIndex % audioClipList.Count;
            }

            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(
                getID(),
                audioClipList[m_currentPlayIndex],
                1.0f,
                1,
                0.0f,
                0.0f,
                0.0f,
                false,
                0.3f);
        }

        void StopSpinSFX()
        {
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.StopFX(getID(), false, 0.3f);
        }

        string getID()
        {
            // An empty id falls back to the default, so playing and stopping still share one key.
            if (string.IsNullOrEmpty(id))
            {
                return "reel_spin_sound_id_by_auto_generate";
            }

            return id;
        }
    }
}
