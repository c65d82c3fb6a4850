/*
 * Common data for any lobby entry, sortable by order.
 */
using UnityEngine;

namespace Caltador.Lobby
{
	public class LobbyItemInfo : System.IComparable
	{
		public int id;
		public int level_limited;
		public string shape;
		public int order;
		public Sprite poster;
		public string posterURL;
		public int size;
		public string gameLoadingUrl;

		public int CompareTo(object obj)
		{
			// For example, orders 3 and 7 give -4, so lower orders sort first.
			return this.order - (obj as LobbyItemInfo).order;
		}
	}
}
