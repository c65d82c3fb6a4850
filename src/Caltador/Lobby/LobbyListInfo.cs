/*
 * Lobby item infos grouped into lists; views create items group by group in list order.
 */
using System.Collections.Generic;

namespace Caltador.Lobby
{
	public class LobbyListInfo
	{
		public  List<List<LobbyItemInfo>> itemList = new List<List<LobbyItemInfo>>();
	}
}
