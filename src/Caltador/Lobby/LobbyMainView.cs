/*
 * Builds the main lobby list from model.mainLobbyListInfo: a leading empty bar, each sub-list's
 * items in order, a divider prefab after the first sub-list when there is more than one, and a
 * closing empty bar after the last, then jumps to index 0. With three sub-lists the rows are empty
 * bar, list 0, divider, list 1, list 2, empty bar; with none, nothing is added.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class LobbyMainView : LobbyContainerView
    {
        protected override void InitListView()
        {
            int jumpToIndex = 0;

            for (int i = 0; i < model.mainLobbyListInfo.itemList.Count; ++i)
            {
                if (i == 0)
                {
                    CreateEmptyBar();
                }

                List<LobbyItemInfo> itemList = model.mainLobbyListInfo.itemList[i];
                // Only the first sub-list gets false as the second argument; every later one gets
                // true.
                CreateItems(itemList, i == 0 ? false : true);

                if (i == 0 && model.mainLobbyListInfo.itemList.Count > 1)
                {
                    string resPath = Constants.RESOURCES_PATH_PREFABS_UI + "LobbySlotDividerBar_R";
                    // The divider prefab is loaded from Resources under the UI prefab path,
                    // initialised with this view and appended through AddMultiItem.
                    LobbyBaseItem item = UnityEngine.Object.Instantiate(Resources.Load(resPath) as GameObject).GetComponent<LobbyBaseItem>();
                    item.Init(this);
                    listView.AddMultiItem(item.rectTransform);
                }

                if (i == model.mainLobbyListInfo.itemList.Count - 1)
                {
                    CreateEmptyBar();
                }
            }

            listView.JumpTo(jumpToIndex, JALNEDOR.UI.ListView.Pivot.DEFAULT);
        }
    }
}
