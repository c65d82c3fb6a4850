using System.Collections.Generic;

namespace Caltador.Lobby
{
	/// <summary>
	/// The left menu's Favorite tab: the slots the player has played, laid out as the classic list.
	/// </summary>
	public class LobbyFavoriteView : LobbyContainerView
	{
		protected override void InitListView()
		{
			for (int i = 0; i < model.favoriteLobbyListInfo.itemList.Count; i++)
			{
				List<LobbyItemInfo> itemList = model.favoriteLobbyListInfo.itemList[i];
				CreateItems(itemList, true);
			}
			listView.JumpToFirst();
		}
	}
}
