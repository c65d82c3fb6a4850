/*
 * A reel that cascades. On a full spin it drops the shown symbols below the reel, destroys them,
 * creates the stop symbols above the reel and slides them down into rows. On a cascade it keeps
 * the lowest extraSymbolCount entries and refills the rest, starting new symbols above the rows
 * listed in hitSymbolList so they fall into place. StartState, SlowdownState and EndState override
 * the base spin states and advance m_SpinState. IsCascade, set from outside, picks the path each
 * state takes, and hitSymbolList must be set before a cascade reaches SlowdownState. Moves are
 * animated with DOTween, and each landing symbol plays a random spin sound.
 */
using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Slot;
using DG.Tweening;
using UnityEngine;

namespace Caltador.Slot.Slot20
{
    public class Slot20_CascadeVerticalSpin : CascadeVerticalSpin
    {
        /// <summary>
        /// Sent through SendMessage("RotateDir") when a symbol's drop tween starts. Symbols without
        /// that method ignore it.
        /// </summary>
        [SerializeField] private bool m_StartRotationRight;
        
        [Separator("Slot20_CascadeVerticalSpin")]
        [SerializeField] private float m_CascadeDuration = 0.5f;
        [SerializeField] private float m_SymbolStartDelay = 0.05f;

        /// <summary>
        /// Row numbers that SwapSymbolCoroutine compares with normalIndex to decide how far above
        /// its row each refilled symbol starts.
        /// </summary>
        [HideInInspector]
        public List<int> hitSymbolList = new List<int>();
        
        /// <summary>
        /// Creates symbolCount - extraSymbolCount symbols from the current strip position, stacked
        /// above the top swap line one height apart. For example, i = 0 sits at Top + 1 size and i
        /// = 2 at Top + 3 sizes. SetAsFirstSibling puts each new one first in the hierarchy.
        /// </summary>
        protected override void CreateDefaultSymbols()
        {
            for (int i = 0; i < m_Reel.symbolCount- m_Reel.extraSymbolCount; ++i)
            {
                Symbol target = null;
                target = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex());
                m_Reel.NextReelStrips();

                target.transform.SetParent(transform, false);
                target.transform.SetAsFirstSibling();
                SetPos(target, m_TopSwapLineY + (i + 1) * m_SymbolSize.y);
            }
        }
        
        public bool IsCascade { get; set; }

        /// <summary>
        /// After m_ReelStopDelay, AwakeSymbols slides the existing symbols onto their rows.
        /// FreeIntroSymbols instead drops them out below the reel after the same delay.
        /// </summary>
        public void AwakeSymbols()
        {
            StartCoroutine(AwakeSymbolCoroutine());
        }

        public void FreeIntroSymbols()
        {
            StartCoroutine(FreeIntroSymbolsCoroutine());
        }

        IEnumerator FreeIntroSymbolsCoroutine()
        {
            yield return new WaitForSeconds(m_ReelStopDelay);
            
            StartCoroutine(StartSpinCoroutine(m_SlowdownSpinDuration));
        }

        IEnumerator AwakeSymbolCoroutine()
        {
            yield return new WaitForSeconds(m_ReelStopDelay);
            
            StartCoroutine(SlowdownSpinCoroutine(m_SlowdownSpinDuration));
        }
        
        /// <summary>
        /// On a full spin, the old symbols drop out and are destroyed before the start delay. A
        /// cascade skips both, because SwapSymbolCoroutine removes symbols itself. The loop then
        /// polls each frame until m_IsStop is set, waits the stop delay once more, and switches to
        /// SlowdownState.
        /// </summary>
        protected override IEnumerator StartState()
        {
            if (onSpin != null)
            {
                onSpin.Invoke();
            }

            if (!IsCascade)
            {
                yield return new WaitForSeconds(m_ReelStopDelay);
                yield return StartCoroutine(StartSpinCoroutine(m_SlowdownSpinDuration));
                RemoveSymbols();
            }
            
            yield return new WaitForSeconds(m_ReelStartDelay);
            
            while (m_SpinState == SpinState.StartState)
            {
                if (m_IsStop)
                {
                    yield return new WaitForSeconds(m_ReelStopDelay);
                    m_SpinState = SpinState.SlowdownState;
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// A full spin creates stop symbols above the reel. A cascade refills from hitSymbolList.
        /// Either way, SlowdownSpinCoroutine then moves any symbol still more than one height from
        /// its row, which includes symbols parked above the reel during the swap.
        /// </summary>
        protected override IEnumerator SlowdownState()
        {
            if (!IsCascade)
            {
                CreateNewSymbols();
            }
            else
            {
                yield return StartCoroutine(SwapSymbolCoroutine(m_SlowdownSpinDuration));
            }
            
            yield return StartCoroutine(SlowdownSpinCoroutine(m_SlowdownSpinDuration));

            if (onSlowdownEnd != null)
            {
                onSlowdownEnd.Invoke();
            }

            m_SpinState = SpinState.EndState;
        }

        /// <summary>
        /// EndSpinCoroutine only waits endSpinDuration, after which onEnd fires and the reel
        /// returns to idle.
        /// </summary>
        protected override IEnumerator EndState()
        {
            yield return StartCoroutine(EndSpinCoroutine(m_EndSpinDuration));
            
            if (onEnd != null)
            {
                onEnd.Invoke();
            }

            m_SpinState = SpinState.IdleState;
        }
        
        /// <summary>
        /// Drops each symbol to 4 units below the bottom swap line, starting one every
        /// m_SymbolStartDelay. For example, 3 symbols with 0.05 and 0.5 s take 0.15 + 0.5 = 0.65 s,
        /// and the last tween ends at 0.60 s.
        /// </summary>
        private IEnumerator StartSpinCoroutine(float slowdownSpinDuration)
        {
            for (int i = 0; i < m_Reel.symbolCount - m_Reel.extraSymbolCount; ++i)
            {
                var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                symbol.transform.DOLocalMoveY(m_BottomSwapLineY - 4, slowdownSpinDuration)
                    .SetEase(m_SlowdownSpinCurve)
                    .OnComplete(() =>
                    {
                        symbol.SetState(SymbolState.NORMAL, 0);
                    });
                yield return new WaitForSeconds(m_SymbolStartDelay);
            }

            yield return new WaitForSeconds(slowdownSpinDuration);
        }
        
        /// <summary>
        /// Jumps the strip to extraSymbolCount entries before the stop index, then creates symbols
        /// from there. They are stacked from Top + 2 sizes upward in SPIN state, ready for
        /// SlowdownSpinCoroutine to drop them.
        /// </summary>
        protected override void CreateNewSymbols()
        {
            int targetReelStripsIndex = m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount;
            m_Reel.JumpReelStrips(targetReelStripsIndex);

            for (int i = 0; i < m_Reel.symbolCount - m_Reel.extraSymbolCount; ++i)
            {
                Symbol target = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex());
                m_Reel.NextReelStrips();

                target.transform.SetParent(transform, false);
                target.transform.SetAsFirstSibling();
                target.SetState(SymbolState.SPIN, 0);
                SetPos(target, m_TopSwapLineY + (i + 2) * m_SymbolSize.y);
            }
        }
        
        /// <summary>
        /// Walks from the top index down. On a cascade, indices below extraSymbolCount are kept, so
        /// with extraSymbolCount 1 only index 0 survives.
        /// </summary>
        protected override void RemoveSymbols()
        {
            for (int i = m_Reel.symbolCount - 1 - m_Reel.extraSymbolCount; i >= 0; --i)
            {
                if (IsCascade && i < m_Reel.extraSymbolCount)
                {
                    continue;
                }
                
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                m_Reel.DestroySymbol(symbol);
            }
        }
        /// <summary>
        /// Uses the same strip jump as CreateNewSymbols so cascaded symbols match a full stop.
        /// </summary>
        private IEnumerator SwapSymbolCoroutine(float slowdownSpinDuration)
        {
            int targetReelStripsIndex = m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount;
            m_Reel.JumpReelStrips(targetReelStripsIndex);

            RemoveSymbols();
            
            int totalSymbolCount = m_Reel.symbolCount - m_Reel.extraSymbolCount;
   
            float cascadeStartDelay = 0;

            for (int i = 0; i < totalSymbolCount; ++i)
            {
                // For kept entries the strip only advances, so strip position and index i stay
                // aligned.
                if (i < m_Reel.extraSymbolCount)
                {
                    m_Reel.NextReelStrips();
                }
                else
                {
                    Symbol newSymbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex());
                    m_Reel.NextReelStrips();

                    newSymbol.transform.SetParent(transform, false);
                    newSymbol.transform.SetAsFirstSibling();

                    // Each new symbol starts above its row by the number of hit rows at or below
                    // normalIndex, extended by any run of hits directly above. For example, with
                    // extraSymbolCount 1, a total of 3 and hits {0}, i = 1 starts at row 2 and
                    // falls to row 1, while i = 2 would start at row 3, so it is parked above the
                    // reel.
                    int normalIndex = i - m_Reel.extraSymbolCount;
                    int hitStartCount = 0;

                    for (int j = 0; j <= normalIndex; ++j)
                    {
                        if (this.hitSymbolList.Contains(j))
                        {
                            hitStartCount++;
                        }
                    }

                    int showIndex = i + hitStartCount;
                    // A start row at or beyond the total means the symbol has no room below the
                    // top. It is parked above the top swap line in SPIN state and left for
                    // SlowdownSpinCoroutine to drop.
                    if (showIndex >= totalSymbolCount)
                    {
                        SetPos(newSymbol, m_TopSwapLineY + (i + 2) * m_SymbolSize.y);
                        newSymbol.SetState(SymbolState.SPIN, 0);
                        continue;
                    }
                    
                    hitStartCount = 0;

                    if (showIndex > i)
                    {
                        for (int j = normalIndex + 1; j < m_Reel.activeSymbolCount; ++j)
                        {
                            if (this.hitSymbolList.Contains(j))
                            {
                                hitStartCount++;
                            }
                            else
                            {
                                break;
                            }
                        }

                        showIndex += hitStartCount;
                    }


                    if (showIndex >= totalSymbolCount)
                    {
                        SetPos(newSymbol, m_TopSwapLineY + (i + 2) * m_SymbolSize.y);
                        newSymbol.SetState(SymbolState.SPIN, 0);
                        continue;
                    }
                    
                    SetPos(newSymbol, m_BottomBaseLineY + showIndex * m_SymbolSize.y);
                    
                    float goPos = m_BottomBaseLineY + i * m_SymbolSize.y;
                    var dist = GetDist(newSymbol.transform.position.y, goPos);
                    // Symbols less than one height from their row are not tweened. Approximately
                    // keeps an exact one-height gap from being missed because of float rounding.
                    if (dist > m_SymbolSize.y || Mathf.Approximately(dist, m_SymbolSize.y))
                    {
                        newSymbol.transform.DOLocalMoveY(goPos, slowdownSpinDuration * 0.5f)
                            .SetEase(m_SlowdownSpinCurve)
                            .SetDelay(cascadeStartDelay)
                            .OnStart(() => { newSymbol.SendMessage("RotateDir", m_StartRotationRight, SendMessageOptions.DontRequireReceiver); })
                            .OnComplete(() =>
                            {
                                newSymbol.SetState(SymbolState.SPIN_STOP, 0);
                                // Picks one of five spin sounds. The second argument grows by 0.1
                                // per reel, from -0.2 on reel 0 to 0.2 on reel 4.
                                int rnd = UnityEngine.Random.Range(0, 5);
                                Slot20_StereoSoundFXPlayer.Instance.PlaySymbolSpinSFX(
                                    rnd, -0.2f + m_Reel.index * 0.1f);
                            });
                    }
                    // Grows only for symbols that got a row, so they fall one after another.
                    cascadeStartDelay += m_SymbolSlowdownDelay;
                }
            }

            yield return new WaitForSeconds(m_CascadeDuration);
        }
        
        /// <summary>
        /// Only symbols strictly more than one height away are moved, and only those add the
        /// m_SymbolSlowdownDelay stagger. The final wait lets the last tween finish.
        /// </summary>
        protected override IEnumerator SlowdownSpinCoroutine(float slowdownSpinDuration)
        {
            for (int i = 0; i < m_Reel.symbolCount - m_Reel.extraSymbolCount; ++i)
            {
                var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                
                float goPos = m_BottomBaseLineY + i * m_SymbolSize.y;
                var dist = GetDist(symbol.transform.position.y, goPos);
                if (dist > m_SymbolSize.y)
                {
                    symbol.transform.DOLocalMoveY(goPos, slowdownSpinDuration)
                        .SetEase(m_SlowdownSpinCurve)
                        .OnStart(() => { symbol.SendMessage("RotateDir", m_StartRotationRight, SendMessageOptions.DontRequireReceiver); })
                        .OnComplete(() =>
                        {
                            symbol.SetState(SymbolState.SPIN_STOP, 0);
                            int rnd = UnityEngine.Random.Range(0, 5);
                            Slot20_StereoSoundFXPlayer.Instance.PlaySymbolSpinSFX(rnd, -0.2f + m_Reel.index * 0.1f);
                        });
                    yield return new WaitForSeconds(m_SymbolSlowdownDelay);
                }
            }

            yield return new WaitForSeconds(slowdownSpinDuration);
        }

        private float GetDist(float h1, float h2)
        {
            return Mathf.Abs(h1 - h2);
        }
        
        /// <summary>
        /// The loop reads each symbol without changing it, so this only waits endSpinDuration.
        /// </summary>
        protected override IEnumerator EndSpinCoroutine(float endSpinDuration)
        {
            for (int i = 0; i < m_Reel.symbolCount - m_Reel.extraSymbolCount; ++i)
            {
                var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
            }

            yield return new WaitForSeconds(endSpinDuration);
        }

        /// <summary>
        /// Changes the delay used by StartState, AwakeSymbols and FreeIntroSymbols.
        /// </summary>
        public void SetReelStopDelay(float value)
        {
            this.m_ReelStopDelay = value;
        }
    }
}
