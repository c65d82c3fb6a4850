/*
 * Shows two gauges, one that raises a multiplier and one that adds free spins, and turns each
 * update's totals into gauge animations. UpdatePanel receives the new total (gaugeValue) and the
 * current fill (gaugeCount). When the total has gone up, it plays full gauges of four slots, each
 * followed by Highlight, and then fills the leftover; otherwise it only fills. The multiplier
 * starts at 1 and gains one per full gauge, and the free-count total starts at 0 and gains two per
 * full gauge.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Sound;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot15
{
    public class Slot15_FreeBonusPanel : MonoBehaviour
    {
        #region Serialize Field
        [SerializeField]
        GameObject m_MainBody;

        #region FreeBonusGauge
        [SerializeField]
        Slot15_FreeBonusGauge m_MultiplierBonus;

        [SerializeField]
        Slot15_FreeBonusGauge m_FreespinBonus;
        #endregion
        #endregion

        #region Private Field
        int m_Multiplier;
        int m_AddFreecount;
        #endregion

        /// <summary>
        /// Reflects steps already counted by a highlight sequence that is still running.
        /// </summary>
        public int AddFreeCount
        {
            get
            {
                return m_AddFreecount;
            }
        }

        #region Method
        void RefreshValues()
        {
            m_Multiplier = 1;
            m_AddFreecount = 0;
        }

        /// <summary>
        /// 보너스 패널 활성화 여부
        /// </summary>
        /// <param name="isOn"></param>
        public void SetActiveLayout(bool isOn, bool isAnim = true)
        {
            // Both totals reset on show and on hide, so values from an earlier bonus do not carry
            // over.
            RefreshValues();

            if (isOn)
            {
                m_MainBody.SetActive(true);

                // An animated show plays each gauge's intro, and otherwise the gauges go straight
                // to idle. Either way, each gauge's fill and skin are reset.
                if (isAnim)
                {
                    m_MultiplierBonus.StartAnim();
                    m_FreespinBonus.StartAnim();
                }
                else
                {
                    m_MultiplierBonus.IdleAnim();
                    m_FreespinBonus.IdleAnim();
                }
            }
            else
            {
                if (isAnim)
                {
                    // The body is deactivated only in OnComplete, so the end animations start
                    // while it is still visible.
                    Sequence mySequence = DOTween.Sequence();
                    mySequence.Append(1f, () =>
                    {
                        m_MultiplierBonus.EndAnim();
                        m_FreespinBonus.EndAnim();
                    }).OnComplete(() =>
                    {
                        m_MainBody.SetActive(false);
                    });
                }
                else
                {
                    m_MultiplierBonus.EndAnim();
                    m_FreespinBonus.EndAnim();
                    m_MainBody.SetActive(false);
                }
            }
        }

        public IEnumerator UpdatePanel(FreeBonusType bonusType, int gaugeValue, int gaugeCount, List<Symbol> symbols = null)
        {
            // A multiplier total that is at or below the stored one and 4 or more leaves the gauge
            // unchanged.
            if (bonusType == FreeBonusType.Multiplier)
            {
                if (gaugeValue > m_Multiplier)
                {
                    yield return StartCoroutine(MultiBonusGaugeHighlight(gaugeValue, gaugeCount, symbols));
                }
                else if (gaugeValue < 4)
                {
                    yield return StartCoroutine(m_MultiplierBonus.Fill(gaugeCount, symbols));
                    m_Multiplier = gaugeValue;
                }
            }
            else if (bonusType == FreeBonusType.Freecount)
            {
                if (gaugeValue > m_AddFreecount)
                {
                    yield return StartCoroutine(FreeBonusGaugeHighlight(gaugeValue, gaugeCount, symbols));
                }
                else
                {
                    yield return StartCoroutine(m_FreespinBonus.Fill(gaugeCount, symbols));
                    
                    m_AddFreecount = gaugeValue;
                }
            }
        }

        IEnumerator MultiBonusGaugeHighlight(int multiplier, int gaugeCount, List<Symbol> symbols = null)
        {
            // Runs one round per multiplier step. Each round fills the gauge to 4, using exactly
            // the missing count of unused symbols when enough remain and the whole list otherwise,
            // and then highlights. For example, with multiplier 1, fill 2, new total 2, gaugeCount
            // 1 and three symbols, this runs Fill(4, symbols[0..1]), then Highlight, then Fill(1,
            // symbols[2..2]).
            int rndGauge = multiplier - m_Multiplier;
            int usedCount = 0;

            for (int i = 0; i < rndGauge; i++)
            {
                int remainFillCount = 4 - m_MultiplierBonus.FillCount;
                if(symbols != null && symbols.Count - usedCount >= remainFillCount)
                {
                    yield return StartCoroutine(m_MultiplierBonus.Fill(4, symbols.GetRange(usedCount, remainFillCount)));
                    usedCount += remainFillCount;
                }
                else
                {
                    yield return StartCoroutine(m_MultiplierBonus.Fill(4, symbols));
                }
                m_Multiplier++;
                yield return StartCoroutine(m_MultiplierBonus.Highlight());

                // The leftover fill runs only after the last round, and only while the multiplier
                // is below 4.
                if(m_Multiplier < 4)
                {
                    if(i >= rndGauge - 1 && gaugeCount > 0)
                    {
                        if(symbols != null && symbols.Count > usedCount)
                        {
                            yield return StartCoroutine(m_MultiplierBonus.Fill(gaugeCount, symbols.GetRange(usedCount, symbols.Count - usedCount)));
                        }
                        else
                        {
                            yield return StartCoroutine(m_MultiplierBonus.Fill(gaugeCount, symbols));
                        }
                    }
                }       
            }
        }

        IEnumerator FreeBonusGaugeHighlight(int addFreecount, int gaugeCount, List<Symbol> symbols = null)
        {
            // Each full gauge adds 2 free spins, so the difference is halved with integer
            // division: going from 0 to 4 takes two rounds, and from 0 to 3 takes one. Symbol
            // slicing and the leftover fill work as in MultiBonusGaugeHighlight, but without the
            // cap of 4.
            int rndGauge = (addFreecount - m_AddFreecount) / 2;
            int usedCount = 0;

            for (int i = 0; i < rndGauge; i++)
            {
                int remainFillCount = 4 - m_FreespinBonus.FillCount;
                if(symbols != null && symbols.Count - usedCount >= remainFillCount)
                {
                    yield return StartCoroutine(m_FreespinBonus.Fill(4, symbols.GetRange(usedCount, remainFillCount)));
                    usedCount += remainFillCount;
                }
                else
                {
                    yield return StartCoroutine(m_FreespinBonus.Fill(4, symbols));
                }
                m_AddFreecount += 2;
                yield return StartCoroutine(m_FreespinBonus.Highlight());

                if (i >= rndGauge - 1 && gaugeCount > 0)
                {
                    if(symbols != null && symbols.Count > usedCount)
                    {
                        yield return StartCoroutine(m_FreespinBonus.Fill(gaugeCount, symbols.GetRange(usedCount, symbols.Count - usedCount)));
                    }
                    else
                    {
                        yield return StartCoroutine(m_FreespinBonus.Fill(gaugeCount, symbols));
                    }
                }
            }
        }

        #endregion
    }
}
