/*
 * Holds a timed-bonus response, parsed with defaults of 0 or an empty string. It also formats the
 * fields as one log line.
 */
using System.Text;
using LitJson;

namespace Caltador.Model
{
	public class TimeBonusInfo
	{		
		public string kind;
		public ulong remain;
		public ulong payCoin;
		public ulong userCoin;


		public string DebugString()
		{
			// Example: kind "" and remain 30 give "kind = , remain = 30, payCoin = 0, userCoin =
			// 0".
			StringBuilder sb = new StringBuilder();
			sb.Append("kind = " + kind + ", ");
			sb.Append("remain = " + remain + ", ");
			sb.Append("payCoin = " + payCoin + ", ");
			sb.Append("userCoin = " + userCoin);
			return sb.ToString();
		}

		/// <summary>
		/// 특정 이벤트 관련 Server  response 처리 function.
		/// </summary>
		public static TimeBonusInfo ParseData(JsonData data)
		{
			return new TimeBonusInfo()
			{
				kind = JsonWrapper.GetString(data, "kind", string.Empty),
				remain = JsonWrapper.GetULong(data, "remain", 0),
				payCoin = JsonWrapper.GetULong(data, "paycoin", 0),
				userCoin = JsonWrapper.GetULong(data, "usercoin", 0)
			};
		}
	}
}
