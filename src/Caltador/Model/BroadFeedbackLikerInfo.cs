/*
 * Builds a liker from one JSON object (the "nick" and "profile" keys), or a blank placeholder
 * flagged isDummy. ParseData returns null instead of throwing when reading fails.
 */
using System;
using LitJson;

namespace Caltador.Model
{
	public class BroadFeedbackLikerInfo
	{
		public string userName;
		public string photoUrl;
		public bool isDummy;

		public static BroadFeedbackLikerInfo ParseData(JsonData data)
		{
			BroadFeedbackLikerInfo data2 = new BroadFeedbackLikerInfo();

			try
			{
				data2.userName = JsonWrapper.GetString(data, "nick", string.Empty);
				data2.photoUrl = JsonWrapper.GetString(data, "profile", string.Empty);
				data2.isDummy = false;
			}
			catch (Exception)
			{
				return null;
			}

			return data2;
		}

		public static BroadFeedbackLikerInfo SetDummyData()
		{
			return new BroadFeedbackLikerInfo()
			{
				userName = string.Empty,
				photoUrl = string.Empty,
				isDummy = true
			};
		}
	}
}
