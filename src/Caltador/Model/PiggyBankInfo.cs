using LitJson;

namespace Caltador.Model
{
	/// <summary>
	/// Piggy bank state. The two flags are true only when the server sends the exact value 1.
	/// </summary>
	public class PiggyBankInfo
	{
		public ulong piggyCoin;     //피기 저금통에 담긴 코인
		public ulong piggyMax;      //피기 저금통 최대용량
		public bool piggyExp;       //피기 저금통 노출 조건여부
		public bool piggyFull;      // 피기 저금통 풀 여부


		public static PiggyBankInfo ParseData(JsonData data)
		{
			return new PiggyBankInfo()
			{
				piggyCoin = JsonWrapper.GetULong(data, "piggy_coin", 0),
				piggyMax = JsonWrapper.GetULong(data, "piggy_max", 0),
				piggyExp = JsonWrapper.GetInt(data, "purchase_exp", 0) == 1 ? true : false,
				piggyFull = JsonWrapper.GetULong(data, "piggy_full", 0) == 1 ? true : false
			};
		}
	}
}
