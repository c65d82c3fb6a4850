/*
 * Drives a bonus panel that shows a bet-coin amount and a two-digit fill counter, and opens the
 * Slot15_Minigame popup. RefreshValues sets both values without animation. UpdateBetCoin and
 * UpdateBonusCount animate increases with DOTween, and they store the target value in m_BetCoin
 * and m_FillCount before the on-screen text finishes counting. Visibility has two separate
 * controls: SetActiveLayout toggles the body's GameObject and SetFadeUI tweens its CanvasGroup
 * alpha, so after Awake the panel needs both calls to be seen. Closing the minigame resets the
 * panel to zero through RefreshValues.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using JALNEDOR.Popup;

namespace Caltador.Slot.Slot15
{
    public class Slot15_BonusPanel : MonoBehaviour
    {
        #region Serialize Field
        [SerializeField]
        CanvasGroup m_MainBody;

        [Space]
        [SerializeField]
        Text m_TxtBetCoin;
        [SerializeField]
        Text m_TxtFillCount;

        [Space]
        [Header("Effects")]
        [SerializeField]
        ParticleSystem m_CoinParticle;
        [SerializeField]
        ParticleSystem m_CountParticle;
        #endregion
        #region Private Property
        /// <summary>
        /// Holds the last value set, not the value on screen. OpenMinigame passes this value to the
        /// minigame.
        /// </summary>
        long m_BetCoin;
        /// <summary>
        /// UpdateBonusCount only ever raises this value, while RefreshValues can set any value,
        /// including zero.
        /// </summary>
        int m_FillCount;

        readonly int MAX_COUNT = 60;

        bool IsBonus
        {
            get
            {
                return m_FillCount >= MAX_COUNT;
            }
        }
        #endregion

        #region Unity Callback
        /// <summary>
        /// Starts hidden in both ways, inactive and at alpha zero, so SetActiveLayout(true) alone
        /// still shows nothing until SetFadeUI(true) runs.
        /// </summary>
        private void Awake()
        {
            SetActiveLayout(false);
            m_MainBody.alpha = 0f;
        }
        #endregion
        #region Method
        
        /// <summary>
        /// With no arguments this resets the bet and the count to zero, as OpenMinigame does on
        /// close. It plays no tween and no coin particle.
        /// </summary>
        public void RefreshValues(long betCoin = 0, int fillCount = 0)
        {
            m_BetCoin = betCoin;
            m_FillCount = fillCount;

            UpdateBetCoin(betCoin, false);
            // Pads single digits with a leading zero, so 7 becomes "07" and 12 stays "12".
            m_TxtFillCount.text = (m_FillCount < 10 ? "0" : string.Empty) + m_FillCount.ToString();
            SetPositionFillCountText(m_FillCount);
        }

        public void SetActiveLayout(bool isOn)
        {
            m_MainBody.gameObject.SetActive(isOn);
        }

        /// <summary>
        /// Sets how many optional decimals ConvertBetCoin shows: three below 10, two below 100,
        /// otherwise one.
        /// </summary>
        string GetDecimalMarker(float floatNum)
        {
            if (floatNum < 10)
                return "###";
            else if (floatNum >= 10 && floatNum < 100)
                return "##";

            return "#";
        }

        /// <summary>
        /// Shortens amounts of 10,000 and up to K, M or B with a custom format. For example,
        /// 250,000 becomes 250 with marker "#" and prints as "250 K", because optional decimals
        /// drop trailing zeros. Smaller amounts print as grouped integers.
        /// </summary>
        string ConvertBetCoin(long betCoin)
        {
            if (betCoin >= 10000)
            {
                float longReducer = 0;
                if (betCoin < 1000000)
                {
                    longReducer = (float)betCoin / 1000;
                    return string.Format("{0:0." + GetDecimalMarker(longReducer) + " K}", longReducer);
                }
                else if (betCoin >= 1000000 && betCoin < 1000000000)
                {
                    longReducer = (float)betCoin / 1000000;
                    return string.Format("{0:0." + GetDecimalMarker(longReducer) + " M}", longReducer);
                }
                else
                {
                    longReducer = (float)betCoin / 1000000000;
                    return string.Format("{0:0." + GetDecimalMarker(longReducer) + " B}", longReducer);
                }
            }
            else
            {
                return betCoin.ToString("#,#0");
            }
        }

        /// <summary>
        /// Uses the same thresholds as GetDecimalMarker, but returns standard N formats, which
        /// always print every decimal and add group separators.
        /// </summary>
        string GetDecimalMarker2(float floatNum)
        {
            if (floatNum < 10)
                return "N3";
            else if (floatNum >= 10 && floatNum < 100)
                return "N2";

            return "N1";
        }

        /// <summary>
        /// This is the variant used for the on-screen text. For example, 1,500,000 becomes 1.5,
        /// gets N3 and prints as "1.500 M", while 250,000 prints as "250.0 K". The division happens
        /// in float, so very large bets lose precision before formatting, and the output follows
        /// the current culture.
        /// </summary>
        string ConvertBetCoin2(long betCoin)
        {
            if (betCoin >= 10000)
            {
                float longReducer = 0;
                if (betCoin < 1000000)
                {
                    longReducer = (float)betCoin / 1000;
                    return longReducer.ToString(GetDecimalMarker2(longReducer)) + " K";
                }
                else if (betCoin >= 1000000 && betCoin < 1000000000)
                {
                    longReducer = (float)betCoin / 1000000;
                    return longReducer.ToString(GetDecimalMarker2(longReducer)) + " M";
                }
                else
                {
                    longReducer = (float)betCoin / 1000000000;
                    return longReducer.ToString(GetDecimalMarker2(longReducer)) + " B";
                }
            }
            else
            {
                return betCoin.ToString("#,#0");
            }
        }

        /// <summary>
        /// With isTween, the text counts up from the previously stored value over 0.5 seconds and
        /// starts the coin particle at the beginning. m_BetCoin already holds the target, so reads
        /// during the tween see the final amount.
        /// </summary>
        public void UpdateBetCoin(long betCoin, bool isTween = true)
        {
            if (isTween)
            {
                long tweenBetCoin = m_BetCoin;
                m_BetCoin = betCoin;

                DOTween.To(() => tweenBetCoin, x => tweenBetCoin = x, m_BetCoin, 0.5f)
                    .OnStart(() => m_CoinParticle.Play())
                    .OnUpdate(() =>
                    {
                        m_TxtBetCoin.text = ConvertBetCoin2(tweenBetCoin);
                    });
            }
            else
            {
                m_BetCoin = betCoin;
                m_TxtBetCoin.text = ConvertBetCoin2(m_BetCoin);
            }
        }

        /// <summary>
        /// When the count rises, the coroutine lasts 0.5 seconds so that callers yielding on it
        /// wait for the animation. A negative or non-increasing bonusCount ends it at once with no
        /// change.
        /// </summary>
        public IEnumerator UpdateBonusCount(int bonusCount)
        {
            if (bonusCount >= 0 && m_FillCount < bonusCount)
            {
                int tweenFillCount = m_FillCount;
                m_FillCount = bonusCount;

                float addVal = m_FillCount - tweenFillCount;
                // A rise of one is shown at once, while larger rises tween. For example, going
                // from 8 to 12 shows 08, 09, 10, 11, 12. The text is positioned for the final
                // count when the tween starts, and OnComplete writes the final padded value.
                if(addVal > 1)
                {
                    DOTween.To(() => tweenFillCount, x => tweenFillCount = x, m_FillCount, 0.5f)
                        .OnStart(() => SetPositionFillCountText(m_FillCount))
                        .OnUpdate(() =>
                        {
                            m_TxtFillCount.text = (tweenFillCount < 10 ? "0" : string.Empty) + tweenFillCount.ToString();
                        })
                        .OnComplete(() => m_TxtFillCount.text = (m_FillCount < 10 ? "0" : string.Empty) + m_FillCount.ToString());
                }
                else
                {
                    SetPositionFillCountText(m_FillCount);
                    m_TxtFillCount.text = (m_FillCount < 10 ? "0" : string.Empty) + m_FillCount.ToString();
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// 메인캔버스 애니
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="fadeTime"></param>
        public void SetFadeUI(bool isOn, float fadeTime = 0)
        {
            // This changes alpha only and leaves the GameObject's active state to SetActiveLayout.
            if (isOn)
            {
                m_MainBody.DOFade(1f, fadeTime);
            }
            else
            {
                m_MainBody.DOFade(0f, fadeTime);
            }
        }

        /// <summary>
        /// The minigame is initialized with the current m_BetCoin. On close, onCloseCallback runs
        /// first and RefreshValues then clears the bet and the count to zero.
        /// </summary>
        public void OpenMinigame(List<long> boxSequence, long winCoin, System.Action onCloseCallback)
        {
            PopupManager.Instance.OpenCachedPopup<Slot15_Minigame>("Slot15_Minigame", (a) => 
            {
                a.Init(m_BetCoin, boxSequence, winCoin);
            }, () =>
            {
                /// 보상 처리
                onCloseCallback();
                RefreshValues();
            });
        }      

        /// <summary>
        /// Moves the counter text horizontally with a zero-duration tween, based on whether the
        /// tens digit (fillCount / 10 % 10) and the ones digit are 1. For example, 15 moves to
        /// -3.5, 11 and 25 move to -1, 21 and 1 move to 2, and other single digits move to -1.
        /// </summary>
        public void SetPositionFillCountText(int fillCount)
        {
            if(fillCount >= 10)
            {
                if(fillCount / 10 % 10 == 1)
                {
                    if(fillCount % 10 != 1)
                    {
                        m_TxtFillCount.transform.DOLocalMoveX(-3.5f, 0f);
                    }
                    else
                    {
                        m_TxtFillCount.transform.DOLocalMoveX(-1f, 0f);
                    }
                }
                else if(fillCount / 10 % 10 != 1)
                {
                    if(fillCount % 10 != 1)
                    {
                        m_TxtFillCount.transform.DOLocalMoveX(-1f, 0f);
                    }
                    else
                    {
                        m_TxtFillCount.transform.DOLocalMoveX(2.0f, 0f);
                    }
                    
                }
            }
            else
            {
                // 1
                if(fillCount == 1)
                {
                    m_TxtFillCount.transform.DOLocalMoveX(2.0f, 0f);
                }
                else
                {
                    m_TxtFillCount.transform.DOLocalMoveX(-1f, 0f);
                }
            }
        }

        #endregion
    }
}
