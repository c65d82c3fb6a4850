/*
 * Holds lobby banner data. A banner entry is itself a lobby item and carries a list of banner
 * records. Each record has a display order, an interval, a type, a target slot, and image and link
 * addresses, and can print itself as one log line.
 */
using System.Collections.Generic;

namespace Caltador.Lobby
{
	public class LobbyBannerInfo : LobbyItemInfo
	{
		public List<LobbyBannerInfoItem> bannerInfoItemList = new List<LobbyBannerInfoItem>();
	}

	public class LobbyBannerInfoItem
	{
		public int id;
		public int order;
		public float interval;
		public LobbyBannerType type;
		public LobbySlotInfo lobbySlotInfo;
		public string imgURL;
		public string URL;
		
		public int CompareTo(object obj)
		{
			// Gives a negative result when this record's order is lower, so records sort by
			// ascending order; for example, orders 2 and 5 give -3.
			return order - (obj as LobbyBannerInfoItem).order;
		}

		public string LogString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			sb.Append ("--------------");
			sb.Append (" id = " + this.id);
			sb.Append (" order = " + this.order);
			sb.Append (" interval = " + this.interval);
			sb.Append (" imgURL = " + this.imgURL);
			sb.Append (" URL = " + this.URL);
			return sb.ToString ();
		}
	}
}
