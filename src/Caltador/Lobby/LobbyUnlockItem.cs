using UnityEngine;

namespace Caltador.Lobby
{
    /// <summary>
    /// A download tile with a lock: it opens only once its slot is unlocked.
    /// </summary>
    public abstract class LobbyUnlockItem : LobbyDownloadItem
    {
        [SerializeField]
        protected LobbyUnlockElement m_UnlockElement;

        public LobbyUnlockElement unlockElement
        {
            get { return m_UnlockElement; }
        }

        public override void OnClickHandler()
        {
            if (m_UnlockElement.state != LobbyUnlockElement.UnlockState.UNLOCK)
            {
                return;
            }
            base.OnClickHandler();
        }
    }
}
