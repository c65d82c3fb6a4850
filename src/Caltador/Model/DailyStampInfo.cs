/*
 * Reads the daily stamp response into DailyStampInfo. Scalar fields default to 0 or an empty
 * string, and the "data" array becomes a list of each entry's "value". That array is read with the
 * JsonData indexer, outside JsonWrapper and with no try/catch, so it gets no default.
 */
using System.Collections.Generic;
using LitJson;

namespace Caltador.Model
{
	public class DailyStampInfo
	{
		public ulong dt;                                // 현재 시간
		public ulong last;
		public int days;								// 누적 출석수
		public string claimType;						// 지급 유형 : acc/real
		public int claimOK;								// 지급 성공 여부
		public List<int> datas;							// 출석 스탬프 리스트
		public ulong payCoin;							// 지급 코인
		public ulong userCoin;							// 정상 지급 후 코인 잔액


		public static DailyStampInfo ParseData(JsonData data)
		{
			DailyStampInfo info = new DailyStampInfo();
			info.dt = JsonWrapper.GetULong(data, "dt", 0);
			info.last = JsonWrapper.GetULong(data, "last", 0);
			info.days = JsonWrapper.GetInt(data, "days", 0);
			info.claimType = JsonWrapper.GetString(data, "claim_type", string.Empty);
			info.claimOK = JsonWrapper.GetInt(data, "claim_ok", 0);

			JsonData stampArray = data["data"];
			List<int> values = new List<int>();
			for(int i = 0; i < stampArray.Count; i++)
			{
				// An entry without "value" becomes 0, keeping positions aligned:
				// [{value:1},{},{value:3}] gives [1,0,3].
				values.Add(JsonWrapper.GetInt(stampArray[i], "value", 0));
			}
			info.datas = values;

			info.payCoin = JsonWrapper.GetULong(data, "paycoin", 0);
			info.userCoin = JsonWrapper.GetULong(data, "usercoin", 0);
		
			return info;
		}
	}
}
