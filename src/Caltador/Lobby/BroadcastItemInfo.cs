using Caltador.Slot;
using LitJson;
using UnityEngine;

namespace Caltador.Lobby
{
    /// <summary>
    /// One big win of another player, as the broadcast tickers show it: the win, the slot's title
    /// and the player's emblem.
    /// </summary>
    public class BroadcastItemInfo
    {
        public BroadcastInfo broadcastInfo;
        public Sprite emblemImage;
        public string inGameTitle;

        /// <summary>
        /// An entry of broad_list.list: {broad_id, win_type (1..4), win_coin, user_name,
        /// photo_url, get_coin, userid, slotid}.
        /// </summary>
        public static BroadcastItemInfo ParseData(JsonData data)
        {
            BroadcastItemInfo info = new BroadcastItemInfo();
            info.broadcastInfo = new BroadcastInfo()
            {
                broadId = JsonWrapper.GetString(data, "broad_id", string.Empty),
                winType = JsonWrapper.GetInt(data, "win_type", 0),
                winCoin = JsonWrapper.GetULong(data, "win_coin", 0),
                userName = JsonWrapper.GetString(data, "user_name", string.Empty),
                photoUrl = JsonWrapper.GetString(data, "photo_url", string.Empty),
                getCoin = JsonWrapper.GetULong(data, "get_coin", 0),
                targetUserId = JsonWrapper.GetString(data, "userid", string.Empty)
            };

            JALNEDOR.Slot.SlotDataListItem slot = Singleton<SlotDataManager>.Instance.GetItem(JsonWrapper.GetInt(data, "slotid", 0));
            info.inGameTitle = (slot != null) ? slot.name : string.Empty;
            return info;
        }
    }

    public class BroadcastInfo
    {
        public string broadId;
        public int winType;
        public ulong winCoin;
        public string userName;
        public string photoUrl;
        public ulong getCoin;
        public string targetUserId;
    }
}
