using LitJson;

namespace Caltador.Model
{
	/// <summary>
	/// Deal shop state. The meaning of each dealShopState value is listed on the field.
	/// </summary>
	public class DealStateInfo
	{
		public int dealShopState;	// 딜 상점 상태값 {0:종료,	1:딜적용중 구매가능	2:딜적용중 구매중단		3:딜적용중 구매중	4:딜구매 후 적용중	5:딜종료후 연결제품 구매	6:활성화딜 중복구매	7:덤티 보너스코인구매}
		public long dealShopLeftTime;
		public int onSale;
		public long onSaleLeftTime;
		public string productId;


		/// <summary>
		/// Keys are camelCase except product_id, and must match the server exactly. Missing keys
		/// give 0 or an empty string.
		/// </summary>
		public static DealStateInfo ParseData(JsonData data)
		{
			return new DealStateInfo()
			{
				dealShopState = JsonWrapper.GetInt(data, "dealShopState", 0),
				dealShopLeftTime = JsonWrapper.GetLong(data, "dealShopLeftTime", 0),
				onSale = JsonWrapper.GetInt(data, "onSale", 0),
				onSaleLeftTime = JsonWrapper.GetLong(data, "onSaleLeftTime", 0),
				productId = JsonWrapper.GetString(data, "product_id", string.Empty)
			};
		}
	}
}
