/*
 * Fills the list with every sub-list of model.newLobbyListInfo, passing true to CreateItems for
 * each, then scrolls to the first entry.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class LobbyNewVegasView : LobbyContainerView
    {
        protected override void InitListView()
        {
            for (int i = 0; i < model.newLobbyListInfo.itemList.Count; ++i)
            {
                List<LobbyItemInfo> itemList = model.newLobbyListInfo.itemList[i];
                CreateItems(itemList, true);
            }

            listView.JumpToFirst();
        }
    }
}
