/*
 * Turns the broad_result_get answer into a list of likers, each read by
 * BroadFeedbackLikerInfo.ParseData; SetDummyData builds a list of made-up likers instead.
 */
using System.Collections.Generic;
using LitJson;

namespace Caltador.Model
{
    /// <summary>
    /// The broad_result_get answer: who liked the player's broadcast win.
    /// </summary>
    public class BroadcastFeedbackInfo
    {
        public List<BroadFeedbackLikerInfo> likers = new List<BroadFeedbackLikerInfo>();

        /// <summary>
        /// broad_result_get.likers: [{nick, profile}].
        /// </summary>
        public static BroadcastFeedbackInfo ParseData(JsonData json)
        {
            BroadcastFeedbackInfo info = new BroadcastFeedbackInfo();
            JsonData likers = json["broad_result_get"]["likers"];
            for (int i = 0; i < likers.Count; i++)
            {
                BroadFeedbackLikerInfo liker = BroadFeedbackLikerInfo.ParseData(likers[i]);
                // Likers the parser returns null for are dropped, so the list can be shorter than
                // likers.Count.
                if (liker != null)
                {
                    info.likers.Add(liker);
                }
            }
            return info;
        }

        public static BroadcastFeedbackInfo SetDummyData(int count)
        {
            BroadcastFeedbackInfo info = new BroadcastFeedbackInfo();
            // A count of zero or less leaves the list empty.
            for (int i = 0; i < count; i++)
            {
                info.likers.Add(BroadFeedbackLikerInfo.SetDummyData());
            }
            return info;
        }
    }
}
