/*
 * Reads one package offer, with missing keys giving 0 or an empty string. Both prices arrive as
 * doubles and are narrowed to float, so 4.99 is stored as about 4.98999977. The coin amount is
 * unsigned 64-bit.
 */
using LitJson;

namespace Caltador.Model
{
	public class SmartPackageInfo
	{
		public string productId;
		public string productName;
		public float price;
		public float wasPrice;
		public ulong coin;
		public int classPoint;
		public int couponCount;
		public int dealType;


		public static SmartPackageInfo ParseData(JsonData data)
		{
			return new SmartPackageInfo()
			{
				productId = JsonWrapper.GetString(data, "product_id", string.Empty),
				productName = JsonWrapper.GetString(data, "product_name", string.Empty),
				price = (float)JsonWrapper.GetDouble(data, "price", 0),
				wasPrice = (float)JsonWrapper.GetDouble(data, "was_price", 0),
				coin = JsonWrapper.GetULong(data, "coin", 0),
				classPoint = JsonWrapper.GetInt(data, "class_point", 0),
				couponCount = JsonWrapper.GetInt(data, "coupon_count", 0),
				dealType = JsonWrapper.GetInt(data, "deal_type", 0)
			};
		}
	}
}
