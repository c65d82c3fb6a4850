/*
 * Shows the single decoration that matches the shop and coupon types, hiding all the others.
 */
using Caltador.Lobby;
using UnityEngine;

namespace Caltador.Lobby
{
    public class ShopDeco : MonoBehaviour
    {
        const int DECO_NORMAL = 0;
        const int DECO_SALE_2X = 1;
        const int DECO_COUPON_20 = 2;
        const int DECO_COUPON_40 = 3;
        const int DECO_SALE_3X = 4;

        [SerializeField] GameObject[] goDecos;
        public void Init(ShopType shopType, CouponType couponType)
        {
            foreach ( var t in goDecos)
            {
                t.SetActive(false);
            }

            // Mapping: a normal shop with COUPON_20 gives index 2, with COUPON_40 gives 3, and
            // with any other coupon gives 0; SALE_2X gives 1 and SALE_3X gives 4. Other shop types
            // keep 0, so goDecos needs five entries.
            int deco = DECO_NORMAL;
            switch (shopType)
            {
                case ShopType.NORMAL:
                    if (couponType == CouponType.COUPON_20)
                    {
                        deco = DECO_COUPON_20;
                    }
                    else if (couponType == CouponType.COUPON_40)
                    {
                        deco = DECO_COUPON_40;
                    }
                    else
                    {
                        deco = DECO_NORMAL;
                    }
                    break;
                case ShopType.SALE_2X:
                    deco = DECO_SALE_2X;
                    break;
                case ShopType.SALE_3X:
                    deco = DECO_SALE_3X;
                    break;
            }

            goDecos[deco].SetActive(true);
        }
    }
}
