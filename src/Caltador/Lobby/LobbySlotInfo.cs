/*
 * A slot adds an attribute and a kind to download data; premium slots get a separate prefab.
 */
using UnityEngine;

namespace Caltador.Lobby
{
	public class LobbySlotInfo : LobbyDownloadInfo
	{
		public LobbySlotAttribute attribute;
		public LobbySlotKind kind;
	}

	public class LobbyPremiumSlotInfo : LobbySlotInfo
	{
	}
}
