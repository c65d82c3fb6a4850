/*
 * Runs a reel where symbols drop away one at a time instead of scrolling. Init computes vertical
 * base lines, fills the reel from its strip and finds the parent Slot16. Each state coroutine sets
 * m_SpinState to the next state when it finishes: Ready flags eligible symbols with ETC_1 and
 * waits, and Start tweens them downward with sounds until m_IsStop is raised. Slowdown then
 * replaces every symbol with new ones from the strip and reveals them in reverse index order with
 * SPIN_STOP. End waits and returns to Idle. Sticky positions, IDs below zero and ID 32768 are left
 * out of these passes. Scatter helpers put scatter symbols into HIT.
 */
namespace Caltador.Slot.Slot16
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    using DG.Tweening;

    using JALNEDOR;
    using JALNEDOR.Slot;

    public class Slot16_VerticalSpin : BaseReelSpin
    {
        private Slot16 slot;

        /// <summary>
        /// Set to 1 - 0.1 * reel index in Init and subtracted in GetZ; e.g. reel 2 gives 0.8.
        /// </summary>
        protected float m_ReelIndexZ;

        protected float m_BottomSwapLineY;
        protected float m_BottomBaseLineY;
        protected float m_TopSwapLineY;
        protected float m_TopBaseLineY;

        private List<Tweener> symbolFallTweens;
        private Coroutine moveSymbolCoroutine;

        [Separator("Fall")]
        [Header("Start")]
        [LabelOverride("Speed")]
        [SerializeField] private float m_FallSpeed;
        [LabelOverride("Advanced Speed")]
        [SerializeField] private float m_FallAdvencedSpeed = 5f;
        [LabelOverride("Duration")]
        [SerializeField] private float m_FallDuration = 1f;
        [LabelOverride("Delay")]
        [SerializeField] private float m_FallDelay = 0.2f;
        [LabelOverride("Anim Curve")]
        [SerializeField] private AnimationCurve m_FallCurve;

        [Separator("SFX")]
        public SFXAudioClipInfo[] symbolSpinSFX;
        public SFXAudioClipInfo symbolStopSFX;
        public SFXAudioClipInfo scatterSymbolStopSFX;
        public SFXAudioClipInfo scatterSymbolWinSFX;
        public SFXAudioClipInfo highSymbolStopSFX;
        public SFXAudioClipInfo reelHitSFX;

        [Header("Stop")]
        [LabelOverride("Delay")]
        [SerializeField] private float m_StopDelay = 0.1f;

        [SerializeField] private List<int> startSymbolIndex;

        [Separator("ETC")]
        public int highSymbolID = 256;

        public override void Init()
        {
            base.Init();

            // Example: symbol height 2 and 5 symbols give swap lines at 5 and -5 and base lines at
            // 4 and -4.
            m_TopSwapLineY = m_SymbolSize.y * m_Reel.symbolCount * 0.5f;
            m_BottomSwapLineY = -m_TopSwapLineY;
            m_TopBaseLineY = m_TopSwapLineY - m_SymbolSizeHalf.y;
            m_BottomBaseLineY = m_BottomSwapLineY + m_SymbolSizeHalf.y;

            // Reels 1 and 3 raise the bottom base line by another half symbol, e.g. from -4 to -3,
            // which offsets their column upward.
            if(m_Reel.index == 1 || m_Reel.index == 3)
            {
                m_BottomBaseLineY += m_SymbolSizeHalf.y;
            }

            m_ReelIndexZ = 1f - (m_Reel.index * 0.1f);

            // Needs the base lines computed above, because symbols are placed relative to
            // m_BottomBaseLineY.
            CreateDefaultSymbols();

            symbolFallTweens = new List<Tweener>();

            slot = GetComponentInParent<Slot16>();
        }

        protected void CreateDefaultSymbols()
        {
            for (int i = 0; i < m_Reel.symbolCount; i++)
            {
                Symbol symbol = null;

                // Each symbol takes the strip's current entry, then advances the strip. Index 0
                // sits lowest, one symbol height per step.
                symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex());
                m_Reel.NextReelStrips();

                symbol.SetState(SymbolState.NOT_APPEAR);

                symbol.transform.SetParent(transform, false);
                symbol.transform.SetAsFirstSibling();

                SetPos(symbol, m_BottomBaseLineY + (i * m_SymbolSize.y));
            }

            // The start list is applied only when it has at least one entry per symbol.
            if (startSymbolIndex.Count < m_Reel.SymbolListCount)
            {
                return;
            }

            // Assigned in reverse: with entries [a, b, c] and three symbols, symbol 0 gets c and
            // symbol 2 gets a. A longer list uses only its last entries.
            int startIndex = startSymbolIndex.Count - 1;

            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                var symbol = m_Reel.SetSymbol(i, this.startSymbolIndex[startIndex]);
                symbol.SetState(SymbolState.NOT_APPEAR);
                startIndex--;
            }
        }

        protected override IEnumerator IdleState()
        {
            onIdle?.Invoke();

            // Clears any stop request left from the last spin, then waits until another caller
            // changes m_SpinState.
            m_IsStop = false;

            while (true)
            {
                if (m_SpinState != SpinState.IdleState)
                {
                    break;
                }

                yield return null;
            }
        }

        protected override IEnumerator ReadyState()
        {
            onReady?.Invoke();
            
            yield return StartCoroutine(SymbolVibratoCoroutine(m_ReadySpinDuration));

            m_SpinState = SpinState.StartState;
        }

        protected override IEnumerator StartState()
        {
            onSpin?.Invoke();

            // The handle is kept so SkipMoveSymbols can stop the drop sequence.
            moveSymbolCoroutine = StartCoroutine(MoveSymbols());

            while (m_SpinState == SpinState.StartState)
            {
                // The reel stays in Start even after every symbol has dropped, until a stop is
                // requested.
                if (m_IsStop == true)
                {
                    SkipMoveSymbols();
                    
                    m_SpinState = SpinState.SlowdownState;
                }
                else
                {
                    yield return null;
                }
            }
        }

        protected override IEnumerator SlowdownState()
        {
            // Replaces the whole symbol list with fresh strip symbols in NOT_APPEAR at base
            // positions before StopSymbols reveals them.
            RemoveSymbols();
            CreateNewSymbols();

            yield return StartCoroutine(StopSymbols());

            onSlowdownEnd?.Invoke();

            m_SpinState = SpinState.EndState;
        }

        protected override IEnumerator EndState()
        {
            yield return new WaitForSeconds(m_EndSpinDuration);

            onEnd?.Invoke();

            m_SpinState = SpinState.IdleState;
        }

        protected override IEnumerator NudgeState()
        {
            yield return null;
        }

        private IEnumerator SymbolVibratoCoroutine(float duration)
        {
            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                var symbol = m_Reel.GetSymbol(i);

                if (m_Reel.IsStickySymbol(i))
                {
                    continue;
                }

                // Same filter as MoveSymbols and StopSymbols; scatters already in HIT also keep
                // their state here.
                if (symbol.ID < 0 || symbol.ID == 32768)
                {
                    continue;
                }

                if(symbol.scatter && symbol.GetState() == SymbolState.HIT)
                {
                    continue;
                }

                symbol.SetState(SymbolState.ETC_1);
            }

            yield return new WaitForSeconds(duration);
        }

        void RemoveSymbols()
        {
            // Runs from the last index down, so if DestroySymbol removes the entry from the list,
            // the indices not yet visited stay valid.
            for (int i = m_Reel.SymbolListCount - 1; i >= 0; i--)
            {
                var symbol = m_Reel.GetSymbol(i);

                m_Reel.DestroySymbol(symbol);
            }
        }

        protected void CreateNewSymbols()
        {
            for (int i = 0; i < m_Reel.symbolCount; i++)
            {
                Symbol symbol = null;

                symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex());
                m_Reel.NextReelStrips();

                symbol.transform.SetParent(transform, false);
                symbol.transform.SetAsFirstSibling();

                symbol.SetState(SymbolState.NOT_APPEAR);

                SetPos(symbol, m_BottomBaseLineY + (i * m_SymbolSize.y));
            }
        }

        private IEnumerator MoveSymbols()
        {
            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                var symbol = m_Reel.GetSymbol(i);

                if (m_Reel.IsStickySymbol(i))
                {
                    continue;
                }
                
                if(symbol.ID < 0 || symbol.ID == 32768)
                {
                    continue;
                }

                if (symbol.scatter == true && symbol.GetState() == SymbolState.HIT)
                {
                    continue;
                }

                symbol.SetState(SymbolState.SPIN);

                // Drops to local Y -5 over SymbolFallDuration along m_FallCurve. The tween is kept
                // so a stop can kill it.
                var symbolFallTween = symbol.transform.DOLocalMoveY(-5f, SymbolFallDuration).SetEase(m_FallCurve);
                symbolFallTweens.Add(symbolFallTween);                

                // Each dropping symbol plays one randomly chosen spin sound; the next drop starts
                // m_FallDelay later.
                var rndSFX = Random.Range(0, symbolSpinSFX.Length);

                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(symbolSpinSFX[rndSFX].id, symbolSpinSFX[rndSFX].audioClip, 1, 1, 0.00f, 0, 0, false, 0.3f);

                yield return new WaitForSeconds(m_FallDelay);
            }

            // Waits one more fall duration so the sequence ends only after the last tween.
            yield return new WaitForSeconds(SymbolFallDuration);
        }

        void SkipMoveSymbols()
        {
            // Kills running tweens and stops the sequence so no further symbols start falling.
            // Symbols left mid-drop are destroyed in Slowdown.
            foreach (var symbolFallTween in symbolFallTweens)
            {
                symbolFallTween.Kill();
            }

            symbolFallTweens.Clear();

            StopCoroutine(moveSymbolCoroutine);
        }

        private IEnumerator StopSymbols()
        {
            for (int i = m_Reel.SymbolListCount - 1; i >= 0; i--)
            {
                // sticky symbol 제외
                if (m_Reel.IsStickySymbol(i))
                {
                    continue;
                }

                var symbol = m_Reel.GetSymbol(i);
                
                if (symbol.ID < 0 || symbol.ID == 32768)
                {
                    continue;
                }

                // While the slot reports a highlight and the stop was not forced, each symbol
                // first goes to ETC_3 with a hit sound and a 2-second pause. ETC_3 also hides the
                // shine overlay in Slot16_SymbolStateTrigger.
                if (slot.IsHighlightSymbol() == true && m_IsForceStop == false)
                {
                    symbol.SetState(SymbolState.ETC_3);
                    
                    GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(reelHitSFX.id, reelHitSFX.audioClip, 1, 1, 0.00f, 0, 0, false, 0.3f);

                    yield return new WaitForSeconds(2f);
                }
                
                symbol.SetState(SymbolState.SPIN_STOP);

                // Sound precedence: scatter first, then highSymbolID, then the ordinary stop
                // sound.
                if (symbol.scatter == true)
                {
                    GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(scatterSymbolStopSFX.id, scatterSymbolStopSFX.audioClip, 1, 1, 0.00f, 0, 0, false, 0.3f);
                }
                else if (symbol.ID.Equals(highSymbolID) == true)
                {
                    GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(highSymbolStopSFX.id, highSymbolStopSFX.audioClip, 1, 1, 0.00f, 0, 0, false, 0.3f);
                }
                else
                {
                    GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(symbolStopSFX.id, symbolStopSFX.audioClip, 1, 1, 0.00f, 0, 0, false, 0.3f);
                }
                
                // Example: 5 revealed symbols with a delay of 0.1 take about 0.5 s without
                // highlight pauses.
                yield return new WaitForSeconds(m_StopDelay);
            }
        }

        public bool CheckBonusSymbol(Symbol symbol)
        {
            // Only reels 0 and 4 qualify. A symbol counts when it is at index 0 or at index
            // symbolCount - 1, the latter only if the list reaches that far.
            if (m_Reel.index == 0 || m_Reel.index == 4)
            {
                if (symbol == m_Reel.GetSymbol(0) || (m_Reel.SymbolListCount > (m_Reel.symbolCount - 1)) && symbol == m_Reel.GetSymbol(m_Reel.symbolCount - 1))
                {
                    return true;
                }
            }
            return false;
        }

        public int SpinSymbolCount
        {
            get
            {
                int count = 0;

                for (int i = 0; i < m_Reel.SymbolListCount; i++)
                {
                    // Counts only IDs above zero, so ID 0 is left out here, while the spin filters
                    // skip only negative IDs.
                    if (m_Reel.GetSymbol(i).ID > 0 && m_Reel.GetSymbol(i).ID != 32768 && !m_Reel.IsStickySymbol(i))
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        public float SymbolFallDuration
        {
            get
            {
                // Example: speed 20, advanced speed 5 and duration 1 give 1 - 0.2 = 0.8 s normally
                // and 1 - 0.25 = 0.75 s in free spins.
                var dist = slot.model.isFreeSpin.Value == true ? m_FallSpeed + m_FallAdvencedSpeed : m_FallSpeed;
                var duration = m_FallDuration - (dist * 0.01f);

                // Any combined speed above 100 times the duration clamps to an instant drop.
                if (duration < 0f)
                {
                    duration = 0f;
                }

                return duration;
            }
        }

        protected virtual void SetPos(Symbol symbol, float dist)
        {
            symbol.transform.localPosition = new Vector3(0, dist, GetZ(dist));
        }
        
        float GetZ(float ty)
        {
            // Example: y -4 on reel 2 gives -0.04 - 0.8 = -0.84.
            return (ty * 0.01f) - m_ReelIndexZ;
        }

        public int ScatterSymbolHitEffect(int count)
        {
            // Marks scatters not yet in HIT, in index order, with a win sound each, and returns as
            // soon as count is reached. Example: count 1 with scatters at 1 and 3 marks only index
            // 1 and returns 1.
            int hitCount = 0;

            for(int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                var symbol = m_Reel.GetSymbol(i);

                if(symbol.scatter == true)
                {
                    if (symbol.GetState() == SymbolState.HIT)
                    {
                        continue;
                    }

                    symbol.SetState(SymbolState.HIT);
                    
                    GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(scatterSymbolWinSFX.id, scatterSymbolWinSFX.audioClip, 1, 1, 0.00f, 0, 0, false, 0.3f);

                    hitCount++;
                }

                if(hitCount >= count)
                {
                    return hitCount;
                }
            }

            return hitCount;
        }

        public void ScatterSymbolHitEffectAll()
        {
            // Unlike ScatterSymbolHitEffect, this re-sets every scatter, including those already
            // in HIT, and plays the win sound for each.
            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                var symbol = m_Reel.GetSymbol(i);

                if (symbol.scatter == true)
                {
                    symbol.SetState(SymbolState.HIT);
                    
                    GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(scatterSymbolWinSFX.id, scatterSymbolWinSFX.audioClip, 1, 1, 0.00f, 0, 0, false, 0.3f);
                }
            }
        }
    }
}
