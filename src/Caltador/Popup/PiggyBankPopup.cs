/*
 * Piggy bank popup. On Init it lowers the background music and asks the server for piggybank_info.
 * The response is parsed into User.Instance.piggyBankInfo, which drives the coin count, price,
 * class points and the full or normal visuals. A failed request retries silently up to
 * Constants.HTTP_RETRY_COUNT times; after that a connection notice appears, where OK retries and
 * closing it closes this popup. Breaking the bank buys the product that matches the user's buyer
 * state, and Close restores the music volume.
 */
using System;
using System.Collections.Generic;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using Caltador.InApp;
using Caltador.Model;
using Caltador.Net;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup
{
public class PiggyBankPopup : PausePopup
{
    [SerializeField] private GameObject m_piggyFull;
    [SerializeField] private GameObject m_goFull;
    [SerializeField] private GameObject m_auraNormal;
    [SerializeField] private GameObject m_auraFull;

    [SerializeField] private Text m_txtSavedCoin;
    [SerializeField] private Text m_txtBuyCost;
    [SerializeField] private Text m_txtPointInfo;

    /// <summary>
    /// Index into the parallel arrays below: 0 when piggyExp is false, 1 when it is true.
    /// </summary>
    private int m_puchaseExp;

    /// <summary>
    /// Parallel arrays indexed by m_puchaseExp: index 0 pairs 3.99 with 4 class points, and index 1
    /// pairs 5.99 with 6.
    /// </summary>
    private float[] m_prices = new float[] {3.99f, 5.99f};
    private int[] m_classPoints = new int[] {4, 6};
    private string[] m_productId = new string[] {"8100004", "8100006"};

    private const int NEW_BEE = 0;
    private const int ALREADY_BUYER = 1;

    /// <summary>
    /// Counts consecutive failures of the info request; it is reset on success and again when the
    /// notice popup is shown.
    /// </summary>
    private int m_CurrentRetryCnt;
        
    public override void Init(PausePopupType pauseType) {
        base.Init(pauseType);
        
        m_piggyFull.SetActive(false);
        m_goFull.SetActive(false);
        
        // Volume changes only when music is on, and Close restores it to 1 under the same check.
        if(Settings.music) {
            SoundManager.Instance.BgmVolume = 0.7f;
        }

        RequestPiggyBankInfo();
    }

    public void OnClickClose() {
        
        if (Lobby.CaltadorLobbySound.Instance != null) {
            Lobby.CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
        }
        
        Close();
    }   
    
    public override void Close() {
        base.Close();
        if(Settings.music) {
            SoundManager.Instance.BgmVolume = 1f;
        }
    }
    
    private void RequestPiggyBankInfo() {

        CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeApi(new List<string>() { "piggybank_info" }),
            (CFHTTPResponse resp) =>
            {
                // A successful response without JSON is also treated as a failure.
                if (!resp.isSuccess || resp.json == null)
                {
                    OnFailed(RequestPiggyBankInfo);
                    return;
                }
                
                
                ParseData(resp.json);
                m_CurrentRetryCnt = 0;
            });
        
    }

    private void UpdateUI() {

        // The #,#0 format groups thousands with the culture's separator and shows a single 0 for
        // zero; for example, 12345 becomes 12,345.
        m_txtSavedCoin.text = User.Instance.piggyBankInfo.Value.piggyCoin.ToString("#,#0");
        
        m_puchaseExp = User.Instance.piggyBankInfo.Value.piggyExp ? 1 : 0;
        // Uses default float formatting, so 3.99f prints as 3.99.
        m_txtBuyCost.text = m_prices[m_puchaseExp].ToString();
        m_txtPointInfo.text = $"IF YOU BREAK THE PIGGY BANK, YOU CAN EARN <color=yellow>{m_classPoints[m_puchaseExp]} CLASS POINTS</color>";

        if(User.Instance.piggyBankInfo.Value.piggyFull) {
            m_piggyFull.SetActive(true);
            m_goFull.SetActive(true);
            m_auraNormal.SetActive(false);
            m_auraFull.SetActive(true);
        }
        else {
            m_goFull.SetActive(false);
            m_piggyFull.SetActive(false);
            m_auraNormal.SetActive(true);
            m_auraFull.SetActive(false);
        }
    }

    public void OnClickBreakBank() {

        if (Lobby.CaltadorLobbySound.Instance != null) {
            Lobby.CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
        }
        
        // Nothing is bought while the bank holds no coins. m_puchaseExp comes from the last
        // UpdateUI call, so the product matches the price on screen.
        if (User.Instance.piggyBankInfo.Value.piggyCoin <= 0) return;
        
        InAppProductInfo info = new InAppProductInfo();

        // Only product_id varies here; every other field is a fixed value set below.
        info.product_id = m_productId[m_puchaseExp];
        info.coupon_type = 1;
        info.purchaseToken = "---";
        info.transactionid = "---";
        info.orderId = "---";
        info.order_place = 1;
        info.buy_time = "---";
        info.os = "Android";
        info.coupon_index = 0;
        info.receipt = "---";
        
        // On success the popup closes. On failure a PAYMENT notice opens, and this popup closes
        // whichever way that notice is dismissed.
        InAppManager.Instance.BuyShopItem(info, (ResponseBuyProduct resp, bool sucess) => {
            if (sucess) {
                Close();
            }
            else {
                
                PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, (x) =>
                {
                    x.Init(NoticeType.PAYMENT, (closeType) => {
                        Close();
                        
                     });
                }, null);
            }
        });
    }
    

    /// <summary>
    /// The response has to carry a piggybank_info key. The parsed model is stored on User first,
    /// and UpdateUI then reads it from there.
    /// </summary>
    private void ParseData(JsonData json) {
        
        var piggyBankInfo = json["piggybank_info"];
        
        User.Instance.piggyBankInfo.Value = PiggyBankInfo.ParseData(piggyBankInfo);

        UpdateUI();
    }


    /// <summary>
    /// retryFunction is RequestPiggyBankInfo, and each retry is immediate. Example with
    /// HTTP_RETRY_COUNT = 3: failures 1 to 3 raise the counter to 3 and retry, and the fourth
    /// failure sees 3 &gt;= 3, resets the counter to 0 and shows the notice. A retry started from
    /// the notice therefore gets another full round.
    /// </summary>
    private void OnFailed(Action retryFunction)
    {
        if (m_CurrentRetryCnt >= Constants.HTTP_RETRY_COUNT)
        {
            m_CurrentRetryCnt = 0;
            //still failed..
            PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, (x) =>
            {
                x.Init(NoticeType.CONNECTION, (closeType) => {
                    if (closeType == MsgCloseType.OK)
                    {
                        retryFunction();
                    }
                    else
                    {
                        Close();
                    }

                });
            }, null);
        }
        else
        {
            //retry
            m_CurrentRetryCnt++;
            retryFunction();
        }
        
    }

}}
