/*
 * MonoBehaviour holding a serialized ListView reference and a private list of slot data items; its
 * Start has an empty body.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.UI;

namespace Caltador.Lobby
{
	public class LobbySlotList : MonoBehaviour
    {
        [SerializeField]
        private ListView m_ListView;

        private List<JALNEDOR.Slot.SlotDataListItem> m_SlotList;

        void Start()
        {

        }
    }
}
