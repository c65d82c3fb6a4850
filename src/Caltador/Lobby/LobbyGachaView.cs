/*
 * Lobby view for gacha entries. Each gacha info becomes an item parented directly under this view
 * rather than under a container in a list view.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltador.Net;

namespace Caltador.Lobby
{
	public class LobbyGachaView : LobbyListView
	{
		public override void Init(CaltadorLobbyModel model, LobbyViewController lobbyViewController)
		{
			base.Init(model, lobbyViewController);

			for (int i = 0; i < model.gachaLobbyListInfo.itemList.Count; i++) {
				List<LobbyItemInfo> itemList = model.gachaLobbyListInfo.itemList [i];
				CreateItems (itemList);
			}
		}

		void CreateItems(List<LobbyItemInfo> infoList)
		{
			for (int i = 0; i < infoList.Count; i++) {
				LobbyItemInfo info = infoList [i];
				// Infos are cast to gacha info, so every entry in this model list is expected to
				// be one.
				LobbyGachaInfo gachaInfo = info as LobbyGachaInfo;

				LobbyBaseItem item = LobbyItemManager.Instance.Get (this, gachaInfo);
				// List index and slot index are always 0, because gacha items are not placed in a
				// list view.
				LobbyViewLocationManager.AddItemLocation (LobbyItemType.GACHA, this.id, gachaInfo.id, 0,0);
				item.transform.SetParent(this.transform, false);
				item.transform.localPosition = Vector3.zero;
			}
		}
	}
}
