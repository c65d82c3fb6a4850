/*
 * Abstract lobby item that keeps its LobbyItemInfo and routes clicks on its serialized button to
 * the virtual OnClickHandler, which does nothing unless a subclass overrides it.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Caltador.Lobby
{
    public abstract class LobbyPosterItem : LobbyBaseItem
    {
        protected LobbyItemInfo m_Info = null;
        [SerializeField]
        protected Button m_Button;
        [SerializeField]
        protected Image m_Poster;

        public LobbyItemInfo info { get { return m_Info; } }


        public virtual void Init(LobbyBaseView view, LobbyItemInfo info)
        {
            base.Init(view);

            m_Info = info;

            // Each Init call adds one more listener, so initialising the same item twice runs
            // OnClickHandler twice per click.
            m_Button.onClick.AddListener(() => { OnClickHandler(); });
        }

        protected override void OnDestroy()
        {
            if (m_Button != null)
            {
                // Removes every onClick listener on the button, not only the one Init added.
                m_Button.onClick.RemoveAllListeners();
            }
        }

        public virtual void OnClickHandler() { }
    }
}
