/*
 * Download state of a lobby item: bundle version, address, progress, and a completion flag.
 */
using UnityEngine;

namespace Caltador.Lobby
{
	public class LobbyDownloadInfo : LobbyItemInfo
	{
		public int version;
		public float downloadProgress;
		public bool hasDownloaded;
		public string downloadURL;
	}
}
