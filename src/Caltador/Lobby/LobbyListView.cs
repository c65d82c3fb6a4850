/*
 * Abstract lobby view base that exposes its serialized JALNEDOR ListView to subclasses and callers
 * through a read-only listView property.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
	public abstract class LobbyListView : LobbyBaseView
    {
        [SerializeField]
        private JALNEDOR.UI.ListView m_ListView;

        public JALNEDOR.UI.ListView listView { get { return m_ListView; } }
    }
}
