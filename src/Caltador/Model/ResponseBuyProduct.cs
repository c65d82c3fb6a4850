/*
 * Parses a purchase response: the product id, the balance, the added balance, and the membership
 * grade and points. ParseData never sets membershipInfo or dailySpinInfo, so they stay null unless
 * a caller assigns them.
 */
using LitJson;

namespace Caltador.Model
{
	public class ResponseBuyProduct
	{
		public string productId;
		public ulong balance;
		public ulong addBalance;
		public LevelUpMembershipInfo membershipInfo;
		public int membershipGrade;
		public int membershipPoint;
		public int membershipStartPoint;
		public int membershipMaxPoint;
		/// <summary>
		/// Read from "add_membership_point", the same key SpecialSpinInfo uses for its
		/// AddMembershipPoint.
		/// </summary>
		public int membershipAddPoint;        // current added membership point
		public DailySpinInfo dailySpinInfo;


		public static ResponseBuyProduct ParseData(JsonData data)
		{
			return new ResponseBuyProduct()
			{
				productId = JsonWrapper.GetString(data, "product_id", string.Empty),
				balance = JsonWrapper.GetULong(data, "balance", 0),
				addBalance = JsonWrapper.GetULong(data, "add_balance", 0),
				membershipGrade = JsonWrapper.GetInt(data, "membership_grade", 0),
				membershipPoint = JsonWrapper.GetInt(data, "membership_point", 0),
				membershipStartPoint = JsonWrapper.GetInt(data, "membership_startPoint", 0),
				membershipMaxPoint = JsonWrapper.GetInt(data, "membership_max_point", 0),
				membershipAddPoint = JsonWrapper.GetInt(data, "add_membership_point", 0)
			};
		}
	}
}
