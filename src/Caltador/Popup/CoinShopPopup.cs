/*
 * Runs the coin shop popup. Init scales the body in, locks input and asks the server for
 * payment_payout data for the given shop type, coupon type and coupon index. A failed or empty
 * response goes through OnFailed, which retries on its own up to Constants.HTTP_RETRY_COUNT times
 * and then asks the user through an error popup. A good response is parsed into m_coinShopInfo,
 * which drives the user header, the shop decoration and the product table, and input is then
 * unlocked. A purchase from the table calls OnBuyProductItem, which locks input and closes the
 * shop once the purchase call returns.
 */
using System;
using System.Collections.Generic;
using JALNEDOR.Popup;
using DG.Tweening;
using Caltador.InApp;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Net;
using Caltador.Scene;
using Caltador.Util;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup
{
    public class CoinShopPopup : PausePopup
    {
        [SerializeField]
        private GameObject m_goBody = null;

        private ShopType m_shopType = ShopType.NORMAL;
        private CouponType m_couponType = CouponType.NONE;
        private CoinShopInfo m_coinShopInfo = null;

        [SerializeField]
        private CoinShopTableViewController m_coinShopTableViewController = null;

        [SerializeField]
        private ShopDeco m_shopDeco = null;

        [SerializeField]
        private Image m_imgDefaultPhoto = null;
        [SerializeField]
        private RawImage m_rawPhoto = null;

        /// <summary>
        /// 유저 레벨
        /// </summary>
        [SerializeField]
        private Text m_txtUserLevel = null;

        /// <summary>
        /// 회원 티어 배지(이모션)
        /// </summary>
        [SerializeField]
        private Sprite[] m_emblems = null;
        [SerializeField]
        private Image m_imgMyEmblem = null;

        /// <summary>
        /// 보너스 멤버쉽 아이템
        /// </summary>
        [SerializeField]
        private Text m_txtLine1 = null;
        [SerializeField]
        private Text m_txtLine2 = null;

        /// <summary>
        /// Number of automatic retries made so far; reset on success and when the error popup
        /// opens.
        /// </summary>
        private int m_CurrentRetryCnt = 0;
        private long m_couponIndex = 0;
        /// <summary>
        /// Its blocksRaycasts flag locks input while a shop request or a purchase is pending.
        /// </summary>
        private CanvasGroup m_CanvasGroup = null;

        protected override void Awake()
        {
            base.Awake();

            m_CanvasGroup = GetComponent<CanvasGroup>();
            // Starts at zero scale so the Init tween grows the body from nothing.
            m_goBody.transform.localScale = Vector2.zero;
            m_goBody.SetActive(false);
        }

        public void Init(ShopType shopType, CouponType couponType, long couponIndex)
        {
            m_goBody.SetActive(true);
            // Independent update runs the tween on unscaled time, so it still plays while the time
            // scale is zero.
            m_goBody.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).SetUpdate(isIndependentUpdate: true);

            base.Init(PausePopupType.INGAME);

            // Input stays blocked until RequestCoinShop gets a usable response.
            m_CanvasGroup.blocksRaycasts = false;
            m_coinShopTableViewController.Init(this);

            m_shopType = shopType;
            m_couponType = couponType;
            m_couponIndex = couponIndex;

            RequestCoinShop();

            // Background music is lowered while the shop is open and set back to full volume when
            // Close finishes.
            if (Settings.music)
            {
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.BgmVolume = 0.7f;
            }
        }

        private void RequestCoinShop()
        {
            CFHTTPManager.Instance.Send(
                CFHTTPManager.Instance.MakePaymentApi(
                    new List<string> { "payment_payout" }
                    , (int)m_shopType
                    , (int)m_couponType
                    , m_couponIndex)
                , (resp) =>
                {
                    // A failed call and a success with no JSON body are both treated as failures.
                    if (!resp.isSuccess || resp.json == null)
                    {
                        OnFailed(RequestCoinShop);
                    }
                    else
                    {
                        ParsePaymentPayoutData(resp.json);
                        m_CurrentRetryCnt = 0;
                        m_CanvasGroup.blocksRaycasts = true;
                    }
                });
        }

        private void OnFailed(Action retryFunction)
        {
            // If the retry limit were 3, the first three failures would retry at once and the
            // fourth would open the error popup. Choosing OK there starts a new round with the
            // counter at zero, and any other choice closes the shop.
            if (m_CurrentRetryCnt >= Constants.HTTP_RETRY_COUNT)
            {
                m_CurrentRetryCnt = 0;
                PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID,
                    x => x.Init(NoticeType.CONNECTION, (closeType) =>
                    {
                        if (closeType == MsgCloseType.OK)
                        {
                            retryFunction();
                        }
                        else
                        {
                            Close();
                        }
                    }));
            }
            else
            {
                m_CurrentRetryCnt += 1;
                retryFunction();
            }
        }

        private void ParsePaymentPayoutData(JsonData json)
        {
            // Any exception while reading the JSON or building the UI shows a common error popup,
            // and closing that popup also closes the shop.
            try
            {
                m_coinShopInfo = new CoinShopInfo();

                // Expected shape: a payment_payout object holding the shop fields and a
                // product_infos array with one object per product.
                JsonData resJson = json["payment_payout"];
                JsonData productsJson = resJson["product_infos"];

                m_coinShopInfo.shopType = (ShopType)JsonWrapper.GetInt(resJson, "store_type");
                m_coinShopInfo.couponType = (CouponType)JsonWrapper.GetInt(resJson, "coupon_type");
                m_coinShopInfo.couponIndex = JsonWrapper.GetLong(resJson, "coupon_index");
                m_coinShopInfo.bonusCoinRate = (float)JsonWrapper.GetDouble(resJson, "bonus_coin_rate");
                m_coinShopInfo.nextLevelPoint = JsonWrapper.GetInt(resJson, "next_level_point");

                m_coinShopInfo.memberShipId = (MembershipTier)JsonWrapper.GetInt(resJson, "cur_level_id");

                // When product_infos is absent, productInfos is not assigned here.
                if (productsJson != null)
                {
                    m_coinShopInfo.productInfos = new List<ProductsInfo>();

                    for (int index = 0; index < productsJson.Count; index++)
                    {
                        ProductsInfo info = new ProductsInfo();

                        info.productId = JsonWrapper.GetString(productsJson[index], "product_id");
                        info.productName = JsonWrapper.GetString(productsJson[index], "product_name");
                        info.price = (float)JsonWrapper.GetDouble(productsJson[index], "price");
                        info.coin = JsonWrapper.GetInt(productsJson[index], "coin");
                        info.wasCoin = JsonWrapper.GetInt(productsJson[index], "was_coin");
                        info.point = JsonWrapper.GetInt(productsJson[index], "point");

                        m_coinShopInfo.productInfos.Add(info);
                    }
                }

                UpdateShopUI();
            }
            catch (Exception)
            {
                PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID,
                    x => x.Init(NoticeType.COMMON, (closeType) =>
                    {
                        Close();
                    }));
            }
        }

        private void UpdateShopUI()
        {
            UpdateUserInfo();
            m_shopDeco.Init(m_coinShopInfo.shopType, m_coinShopInfo.couponType);
            // The list is sorted with the ordering ProductsInfo defines before the table loads it.
            m_coinShopInfo.productInfos.Sort();
            m_coinShopTableViewController.LoadData(m_coinShopInfo);
        }

        private void UpdateUserInfo()
        {
            // The default picture shows until the Facebook photo download calls back; then the two
            // images are swapped.
            m_imgDefaultPhoto.gameObject.SetActive(true);
            m_rawPhoto.gameObject.SetActive(false);

            if (Settings.IsFacebookUser == 1)
            {
                GameObjectSingleton<DownloadManager>.Instance.WebDownloadImageInCache(
                    User.Instance.fbUser.Value.pic_url, new DownloadManager.LoadImageCallback((x) =>
                {
                    m_rawPhoto.texture = x;
                    m_imgDefaultPhoto.gameObject.SetActive(false);
                    m_rawPhoto.gameObject.SetActive(true);
                }), false);
            }

            // The format groups thousands and keeps at least one digit, so 12345 becomes "12,345"
            // and 0 becomes "0".
            m_txtUserLevel.text = User.Instance.level.Value.ToString("#,#0");

            //  회원 멤버십 티어 표시
            MembershipTier tier = m_coinShopInfo.memberShipId;
            // Tier values start at 1, so tier 1 uses m_emblems[0]; the array needs a sprite for
            // every tier value the server sends.
            m_imgMyEmblem.sprite = m_emblems[((int)m_coinShopInfo.memberShipId) - 1];
            m_imgMyEmblem.SetNativeSize();

            //  보너스 멤버십 표시
            m_txtLine1.text = string.Format("GET <color=yellow>X {0}</color> COINS", m_coinShopInfo.bonusCoinRate.ToString());
            // The next-tier line is set only below Diamond; for tier 2 with 1500 points left, it
            // names tier 3 and shows "1,500".
            if (tier != MembershipTier.Diamond)
            {
                string nextTier = GetNextTierName((int)m_coinShopInfo.memberShipId + 1);
                m_txtLine2.text = string.Format("JUST <color=yellow>{0}</color> MORE CLASS POINTS TO <color=yellow>{1}</color> CLASS",
                    m_coinShopInfo.nextLevelPoint.ToString("#,#0"), nextTier);
            }
        }

        /// <summary>
        /// Casts the id to MembershipTier and upper-cases its name, so a value with no named member
        /// yields its number as text.
        /// </summary>
        private string GetNextTierName(int memberShipId)
        {
            return ((MembershipTier)memberShipId).ToString().ToUpper();
        }

        public void OnBuyProductItem(ProductsInfo info)
        {
            // Input stays locked until the purchase callback runs, and both outcomes then close
            // the shop.
            m_CanvasGroup.blocksRaycasts = false;

            InAppProductInfo appProductInfo = new InAppProductInfo();
            appProductInfo.product_id = info.productId;
            appProductInfo.store_type = (int)m_coinShopInfo.shopType;
            appProductInfo.coupon_type = (int)m_coinShopInfo.couponType;

            // These receipt and order fields are sent as fixed "---" strings with order_place 1;
            // only product id, store type, coupon type and coupon index come from the shop data.
            appProductInfo.purchaseToken = "---";
            appProductInfo.transactionid = "---";
            appProductInfo.orderId = "---";
            appProductInfo.order_place = 1;
            appProductInfo.buy_time = "---";
            appProductInfo.os = "---";
            appProductInfo.coupon_index = m_coinShopInfo.couponIndex;

            appProductInfo.receipt = "---";

            InAppManager.Instance.BuyShopItem(appProductInfo, (resp, sucess) =>
            {
                if (sucess)
                {
                    Close();
                }
                else
                {
                    // On failure a payment error popup is shown, and closing it closes the shop.
                    PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.PAYMENT, (closeType) => {
                        Close();
                    }));
                }
            });
        }

        public void OnClickClose()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            Close();
        }

        public override void Close()
        {
            // The body is deactivated, the base popup is closed and music is restored only after
            // the scale-out tween ends.
            m_goBody.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack).SetUpdate(isIndependentUpdate: true)
                .OnComplete(() =>
                {
                    m_goBody.SetActive(false);
                    base.Close();

                    if (Settings.music)
                    {
                        GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.BgmVolume = 1f;
                    }
                });
        }
    }
}
