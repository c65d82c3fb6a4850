/*
 * Gacha poster that records its lobby location once its bundle is ready. It then loads the gacha
 * loading scene with its id, version, gem cost and the model's unlock info.
 */
using UnityEngine;
using Caltador.Scene;

namespace Caltador.Lobby
{
	public class LobbyGachaItem : LobbyDownloadItem
	{
		LobbyGachaInfo m_GachaInfo;

		public void Init(LobbyBaseView view, LobbyGachaInfo info, string downloadID)
		{
			// Stored before base Init so Execute can read the gacha-specific fields.
			m_GachaInfo = info;
			base.Init(view, info, downloadID);
		}

		protected override void Execute()
		{
			LobbyViewLocationManager.Save(LobbyItemType.GACHA, m_GachaInfo.id);
			Scene.Scene.Load(Constants.SCENE_GACHA_LOADING, m_GachaInfo.id, m_GachaInfo.version, m_GachaInfo.useGem, view.model.unlockInfo);
		}
	}
}
