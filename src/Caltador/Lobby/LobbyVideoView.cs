using System.Collections.Generic;

namespace Caltador.Lobby
{
	/// <summary>
	/// The left menu's Video tab: the video slots' list, laid out as the classic list.
	/// </summary>
	public class LobbyVideoView : LobbyContainerView
	{
		protected override void InitListView()
		{
			for (int i = 0; i < model.videoLobbyListInfo.itemList.Count; i++)
			{
				List<LobbyItemInfo> itemList = model.videoLobbyListInfo.itemList[i];
				CreateItems(itemList, true);
			}
			listView.JumpToFirst();
		}
	}
}
