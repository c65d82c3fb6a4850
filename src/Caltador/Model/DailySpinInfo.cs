/*
 * Holds daily spin data. DailySpinInfo.ParseData reads the kind, the type, the remaining entries
 * and the bonus rates. SpecialSpinInfo and DailySpinClaimInfo each parse their own JSON objects,
 * and DailySpinInfo.ParseData leaves its specialSpinInfo and dailySpinClaimInfo fields null.
 * Missing keys give 0 or an empty string.
 */
using LitJson;

namespace Caltador.Model
{
	public class SpecialSpinInfo
	{
		public ulong topAmount;
		public int AddMembershipPoint;
		public string productId;
		public double productPrice;


		/// <summary>
		/// product_price is kept as a double; the membership point is a 32-bit int.
		/// </summary>
		public static SpecialSpinInfo ParseData(JsonData data)
		{
			return new SpecialSpinInfo()
			{
				topAmount = JsonWrapper.GetULong(data, "top_amount", 0),
				AddMembershipPoint = JsonWrapper.GetInt(data, "add_membership_point", 0),
				productId = JsonWrapper.GetString(data, "product_id", string.Empty),
				productPrice = JsonWrapper.GetDouble(data, "product_price", 0)
			};
		}
	}

	/// <summary>
	/// 데일리스핀: 스핀종료 후 결과 정보
	/// </summary>
	public class DailySpinClaimInfo
	{
		public int outWheelIndex;
		public int inWheelIndex;
		public long outWheelValue;
		public long intWheelValue;
		public int friendCount;
		public long friendBonus;
		public long friendTotal;
		public long totalMid;
		public long totalValue;
		public long payCoin;
		public ulong userCoin;


		/// <summary>
		/// Wheel values, bonuses and totals are signed 64-bit values, while the resulting user coin
		/// balance is unsigned.
		/// </summary>
		public static DailySpinClaimInfo ParseData(JsonData data)
		{
			return new DailySpinClaimInfo()
			{
				outWheelIndex = JsonWrapper.GetInt(data, "outwheel_idx", 0),
				inWheelIndex = JsonWrapper.GetInt(data, "inwheel_idx", 0),
				outWheelValue = JsonWrapper.GetLong(data, "outwheel_value", 0),
				intWheelValue = JsonWrapper.GetLong(data, "inwheel_value", 0),
				friendCount = JsonWrapper.GetInt(data, "friend_count", 0),
				friendBonus = JsonWrapper.GetLong(data, "friend_bonus", 0),
				friendTotal = JsonWrapper.GetLong(data, "friend_total", 0),
				totalMid = JsonWrapper.GetLong(data, "total_mid", 0),
				totalValue = JsonWrapper.GetLong(data, "total_value", 0),
				payCoin = JsonWrapper.GetLong(data, "paycoin", 0),
				userCoin = JsonWrapper.GetULong(data, "usercoin", 0)
			};
		}
	}

	public class DailySpinInfo
	{		
		public string kind;                         // 데일 스핀 유형 {normal/package}
		public DailySpinType type;                  // 스핀 유형 enum
		public ulong enterRemain;                   // 잔여 스핀 진입 횟수
		/// <summary>
		/// Both rates are narrowed from double to float, keeping about seven significant digits.
		/// </summary>
		public float levelBonusRate;                // 레벨에 따른 보너스 받을 수 있는 비율
		public float membershipBonusRate;           // 멤버십 등급에 따른 보너스 받을 수 있는 비율
		public string photoUrl = string.Empty;      // 보너스로 받을 10,000 코인 보상의 Shop 썸네일 URL
		public SpecialSpinInfo specialSpinInfo;     // 스페셜 스핀 정보
		public DailySpinClaimInfo dailySpinClaimInfo;   // 스핀 종료 후 결과 정보


		
		/// <summary>
		/// "kind" and "type" are separate keys. For type, only the exact string "normal" maps to
		/// NORMAL, so "package", an empty string or a missing key all give SPECIAL.
		/// </summary>
		public static DailySpinInfo ParseData(JsonData data)
		{
			return new DailySpinInfo()
			{
				kind = JsonWrapper.GetString(data, "kind", string.Empty),
				type = JsonWrapper.GetString(data, "type", string.Empty) == "normal" ? DailySpinType.NORMAL : DailySpinType.SPECIAL,
				enterRemain = JsonWrapper.GetULong(data, "enter_remain", 0),
				levelBonusRate = (float)JsonWrapper.GetDouble(data, "level_bonus_rate", 0),
				membershipBonusRate = (float)JsonWrapper.GetDouble(data, "membership_bonus_rate", 0),
				photoUrl = JsonWrapper.GetString(data, "photo_url", string.Empty)
			};
		}
	}
}
