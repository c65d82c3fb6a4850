/*
 * Gacha lobby entry: download data plus the gem amount passed on when its scene loads.
 */
using UnityEngine;

namespace Caltador.Lobby
{
	public class LobbyGachaInfo : LobbyDownloadInfo
	{
		public ulong useGem;
	}
}
