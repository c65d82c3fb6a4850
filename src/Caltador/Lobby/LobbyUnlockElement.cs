/*
 * Shows a premium tile's lock overlay by state; the gauge image's fill holds the unlock progress.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    /// <summary>
    /// Lock overlay of a premium tile: locked, unlocking (a gauge from 0 to 1) or unlocked.
    /// </summary>
    public class LobbyUnlockElement : MonoBehaviour
    {
        public enum UnlockState
        {
            LOCK,
            PROGRESS,
            UNLOCK
        }

        [SerializeField]
        GameObject m_LockObject;
        [SerializeField]
        GameObject m_ProgressObject;
        [SerializeField]
        Image m_Gauge;

        public UnlockState state { get; private set; }

        public void SetState(UnlockState state)
        {
            this.state = state;
            // In UNLOCK both overlays are hidden, which is the state LobbyUnlockItem needs before
            // it opens the tile.
            m_LockObject.SetActive(state == UnlockState.LOCK);
            m_ProgressObject.SetActive(state == UnlockState.PROGRESS);
        }

        public void SetGague(float value)
        {
            // Image.fillAmount is clamped to 0..1, so GetGauge returns the clamped value.
            m_Gauge.fillAmount = value;
        }

        public float GetGauge()
        {
            return m_Gauge.fillAmount;
        }
    }
}
