/*
 * Plain data for the coin shop: a shop description holding its type, coupon, membership data and
 * products, and a product entry that sorts by coin amount in descending order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Lobby
{
    public class CoinShopInfo
    {
        public ShopType shopType;
        public CouponType couponType;
        public float bonusCoinRate;
        public long couponIndex = -1;
        public int nextLevelPoint;
        public MembershipTier memberShipId;
        public List<ProductsInfo> productInfos;
    }

    public class ProductsInfo : System.IComparable
    {
        public string productId;
        public string productName;
        public float price;
        public int coin;
        public int wasCoin;
        public int point;

        public int CompareTo(object obj)
        {
            // Returns other.coin minus this.coin, so a larger amount sorts first: this 500 against
            // other 1000 gives 500, placing this after. A null or non-ProductsInfo argument
            // throws.
            return (obj as ProductsInfo).coin - coin;
        }

        public string DebugIno()
        {
            // Builds "name = value, " for each field, leaving a trailing separator.
            var sb = new System.Text.StringBuilder();
            sb.Append("productId = " + productId + ", ");
            sb.Append("productName = " + productName + ", ");
            sb.Append("price = " + price + ", ");
            sb.Append("coin = " + coin + ", ");
            sb.Append("wasCoin = " + wasCoin + ", ");
            sb.Append("point = " + point + ", ");
            return sb.ToString();
        }
    }
}
