/*
 * Feeds coin shop products into the table view and forwards purchases to the owning popup. Init
 * must supply the popup and LoadData the shop info before cells render or a purchase is made.
 * Cells read the shop and coupon types from the shop info, and OnBuyProductItem calls the popup.
 */
using Caltador.Lobby;
using Caltador.Popup;
using Caltador.UI;
using UnityEngine;

namespace Caltador.Lobby
{
    public class CoinShopTableViewController : TableViewController<ProductsInfo>
    {
        CoinShopInfo m_coinShopInfo;

        CoinShopPopup m_popup;

        protected override void Start()
        {
            base.Start();
        }

        public void Init(CoinShopPopup popup)
        {
            m_popup = popup;
        }

        public void LoadData(CoinShopInfo coinShopInfo)
        {
            m_coinShopInfo = coinShopInfo;
            tableData = coinShopInfo.productInfos;
            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            // Every row is a fixed 86 units tall.
            return 86;
        }

        public ShopType GetShopType()
        {
            return m_coinShopInfo.shopType;
        }

        public CouponType GetCouponType()
        {
            return m_coinShopInfo.couponType;
        }

        public void OnBuyProductItem(CoinShopTableViewCell cell)
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }
            // The cell's DataIndex maps back to its product in tableData.
            m_popup.OnBuyProductItem(tableData[cell.DataIndex]);
        }
    }
}
