/*
 * Renders one coin shop product row. UpdateContent picks the badge by the row's data index. It
 * asks the controller for the shop and coupon types to choose between the normal coin panel and
 * the sale panel, which shows the current and previous amounts. Points and price are written in
 * every case, and the controller must already hold loaded shop data.
 */
using Caltador.Lobby;
using Caltador.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class CoinShopTableViewCell : TableViewCell<ProductsInfo>
    {
        ProductsInfo m_itemData;
        [SerializeField] CoinShopTableViewController m_controller;

        [SerializeField] BadgePanel m_badgePanel;

        [SerializeField] GameObject m_goValuePanelNormal;
        [SerializeField] GameObject m_goValuePanelSale;

        [SerializeField] Text m_txtNormalCoin;
        [SerializeField] Text m_txtSaleCoin;
        [SerializeField] Text m_txtSaleWasCoin;
        [SerializeField] Text m_txtPoint;
        [SerializeField] Text m_txtPrice;

        public override void UpdateContent(ProductsInfo itemData)
        {
            m_itemData = itemData;
            // The badge follows the row position, so row 0 shows badge 0; BadgePanel needs at
            // least as many badges as rows.
            m_badgePanel.Init(DataIndex);
            if (m_controller.GetShopType()==ShopType.NORMAL)
            {
                // In a normal shop, a coupon above NONE in enum order uses the sale panel; every
                // other shop type uses it unconditionally.
                if (m_controller.GetCouponType() > CouponType.NONE)
                {
                    m_goValuePanelNormal.SetActive(false);
                    m_goValuePanelSale.SetActive(true);
                    m_txtSaleCoin.text = m_itemData.coin.ToString("#,#0");
                    m_txtSaleWasCoin.text = m_itemData.wasCoin.ToString("#,#0");
                    var trSizeDelta = m_txtSaleWasCoin.rectTransform.sizeDelta;
                    // Sizes the rect to the text's preferred width and height so it fits the
                    // previous amount exactly.
                    m_txtSaleWasCoin.rectTransform.sizeDelta = new Vector2(m_txtSaleWasCoin.preferredWidth,
                        m_txtSaleWasCoin.preferredHeight);
                }
                else
                {
                    m_goValuePanelNormal.SetActive(true);
                    m_goValuePanelSale.SetActive(false);
                    m_txtNormalCoin.text = m_itemData.coin.ToString("#,#0");
                }
            }
            else
            {
                m_goValuePanelNormal.SetActive(false);
                m_goValuePanelSale.SetActive(true);
                m_txtSaleCoin.text = m_itemData.coin.ToString("#,#0");
                m_txtSaleWasCoin.text = m_itemData.wasCoin.ToString("#,#0");
                var trSizeDelta = m_txtSaleWasCoin.rectTransform.sizeDelta;
                m_txtSaleWasCoin.rectTransform.sizeDelta = new Vector2(m_txtSaleWasCoin.preferredWidth,
                    m_txtSaleWasCoin.preferredHeight);
            }

            m_txtPoint.text = m_itemData.point.ToString("#,#0");
            // The price uses default float formatting, so 4.99 prints as "4.99" in the current
            // culture.
            m_txtPrice.text = m_itemData.price.ToString();
        }
    }
}
