using System;
using System.Collections.Generic;
using LitJson;

namespace Caltador.Lobby
{
    /// <summary>
    /// The broad_list answer: the latest big wins of other players.
    /// </summary>
    public class BroadcastList
    {
        public List<BroadcastItemInfo> broadcastItemInfos = new List<BroadcastItemInfo>();

        /// <summary>
        /// Null when the answer has no broad_list.list.
        /// </summary>
        public static BroadcastList ParseData(JsonData json)
        {
            try
            {
                JsonData list = json["broad_list"]["list"];
                BroadcastList broadcastList = new BroadcastList();
                for (int i = 0; i < list.Count; i++)
                {
                    broadcastList.broadcastItemInfos.Add(BroadcastItemInfo.ParseData(list[i]));
                }
                return broadcastList;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
