/*
 * Declares product ids as string constants, grouped into normal packs, two deal-pack groups and
 * one-time offers. It also declares InAppProductInfo, a plain record of purchase details with no
 * parsing of its own. Because the ids are const, every assembly that uses them copies them at
 * compile time, so changing one means rebuilding those callers.
 */
namespace Caltador.Model
{
	/// <summary>
	/// The ids are strings, the same type as the productId fields read by ResponseBuyProduct,
	/// SmartPackageInfo and SpecialSpinInfo.
	/// </summary>
	public class InAppHelper
	{
		// Normal package
		public const string MINI_PACK = "1000002";
		public const string MINOR_PACK = "1000005";
		public const string CLASSIC_PACK = "1000010";
		public const string DELUX_PACK = "1000020";
		public const string PRO_PACK = "1000050";
		public const string MEGA_PACK = "1000100";

		// Deal package : First Purchase
		public const string MINI_PACK_2X = "2000002";
		public const string MINOR_PACK_2X = "2000005";
		public const string CLASSIC_PACK_2X = "2000010";
		public const string DELUX_PACK_2X = "2000020";
		public const string PRO_PACK_2X = "2000050";
		public const string MEGA_PACK_2X = "2000100";

		// Deal package : Surprise(Premiere Starter Pack), First Lucky
		public const string MINI_PACK_3X = "3000002";
		public const string MINOR_PACK_3X = "3000005";
		public const string CLASSIC_PACK_3X = "3000010";
		public const string DELUX_PACK_3X = "3000020";
		public const string PRO_PACK_3X = "3000050";
		public const string MEGA_PACK_3X = "3000100";

		// One time
		public const string SURPRISE_DEAL = "7000003";
		public const string STARTER_PACK = "7100001";
		public const string FIRST_PURCHASE_DEAL = "7200001";
		public const string VALUABLE_DEAL = "7200008";
		public const string SPECIAL_DEAL = "7200015";
		public const string SPECIAL_SPIN_1ST = "8000002";
		public const string SPECIAL_SPIN = "8000003";
		public const string PIGGY_BANK_1ST = "8100004";
		public const string PIGGY_BANK = "8100006";
	}

	public class InAppProductInfo
	{
		public string product_id;

		public int store_type;
		public int coupon_type;
		public string purchaseToken;
		public string transactionid;
		public string orderId;

		public int order_place;
		/// <summary>
		/// The purchase time is kept as text and never parsed into a time value here.
		/// </summary>
		public string buy_time;
		public string os;
		public long coupon_index;

		public string receipt; 
	}
}
