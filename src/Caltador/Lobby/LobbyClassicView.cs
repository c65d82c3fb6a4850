/*
 * Fills the classic lobby list group by group. It then jumps to the list entry where the second
 * group begins.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Caltador.Net;

namespace Caltador.Lobby
{
	public class LobbyClassicView : LobbyContainerView
	{
		protected override void InitListView()
		{
			int startPos = 0;
			for (int i = 0; i < model.classicLobbyListInfo.itemList.Count; i++)
			{
				if (i == 1)
				{
					// For example, if the first group added 4 entries, startPos becomes 4; with
					// only one group it stays 0.
					startPos = listView.Count();
				}
				List<LobbyItemInfo> itemList = model.classicLobbyListInfo.itemList[i];
				CreateItems(itemList, true);
			}
			listView.JumpTo(startPos);
		}
	}
}
