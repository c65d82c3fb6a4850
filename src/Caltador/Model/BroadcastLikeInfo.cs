using System;
using LitJson;

namespace Caltador.Model
{
    /// <summary>
    /// The broad_like answer: the coins the like gave.
    /// </summary>
    public class BroadcastLikeInfo
    {
        public ulong getCoin;

        /// <summary>
        /// Null when the answer has no broad_like.
        /// </summary>
        public static BroadcastLikeInfo ParseData(JsonData json)
        {
            try
            {
                return new BroadcastLikeInfo() { getCoin = JsonWrapper.GetULong(json["broad_like"], "get_coin", 0) };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
