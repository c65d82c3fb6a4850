/*
 * Drives one reel's vertical spin as a chain of BaseReelSpin coroutine states: idle, ready, start,
 * slowdown, end and nudge. Symbols move along local Y and are recycled at swap lines above and
 * below the window. Init derives those lines from symbol size and count and lays out the first
 * symbols. While spinning, MoveSymbols shifts every symbol, and SwapSymbols destroys any symbol
 * that has passed a swap line and creates the next reel-strip symbol at the opposite end. Slowdown
 * jumps the strip to the stop position and eases the target symbol to a base line plus an
 * overshoot, which EndState takes back. CorrectSymbols then realigns the list to the stop index.
 */
using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Slot;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot14
{
    public class Slot14_VerticalSpin : BaseReelSpin
    {
        /// <summary>
        /// Depth offset per reel, subtracted from every symbol's z: reel index 2 gives 2 * 0.025 =
        /// 0.05.
        /// </summary>
        protected float m_ReelIndexZ;
        protected float m_BottomSwapLineY;
        protected float m_BottomBaseLineY;
        protected float m_TopSwapLineY;
        protected float m_TopBaseLineY;
        /// <summary>
        /// -1 moves symbols down and 1 moves them up; the value is fixed when IdleState ends.
        /// </summary>
        protected int   m_GlobalDir;
        private   Slot14 m_Slot;
        /// <summary>
        /// Strip values given to the active symbols at startup, read from last to first; the list
        /// is ignored if it is shorter than activeSymbolCount.
        /// </summary>
        [SerializeField] private List<int> startSymbolIndex;
        public override void Init() {
            base.Init();
            // The swap lines sit at half the total stack height, and the base lines sit half a
            // symbol inside them. With symbol height 2 and 5 symbols: top swap 5, bottom swap -5,
            // top base 4, bottom base -4.
            m_TopSwapLineY     = m_SymbolSize.y * m_Reel.symbolCount * 0.5f;
            m_BottomSwapLineY  = -m_TopSwapLineY;
            m_TopBaseLineY     = m_TopSwapLineY - m_SymbolSizeHalf.y;
            m_BottomBaseLineY  = m_BottomSwapLineY + m_SymbolSizeHalf.y;
            m_ReelIndexZ       = m_Reel.index * 0.025f;
            CreateDefaultSymbols();
            m_Slot = this.GetComponentInParent<Slot14>();
            // StopSymbols runs on onSlowdownEnd, which SlowdownState invokes just before it
            // assigns the APPEAR and NOT_APPEAR states.
            onSlowdownEnd.AddListener(StopSymbols);
        }

        /// <summary>
        /// Stacks symbolCount symbols upward from the bottom base line, one symbol height apart,
        /// and advances the strip after each one.
        /// </summary>
        protected void CreateDefaultSymbols() {
            for (int i = 0; i < m_Reel.symbolCount; i++) {
                Symbol symbol = null;
                symbol = m_Reel.CreateSymbol(0, false);
                m_Reel.NextReelStrips();
                symbol.transform.SetParent(this.transform, false);
                symbol.transform.SetAsFirstSibling();
                SetPos(symbol, m_BottomBaseLineY + (i * m_SymbolSize.y));
                
            }

            // With five start entries and three active symbols, active symbol 0 gets entry 4,
            // symbol 1 gets entry 3 and symbol 2 gets entry 2.
            if (startSymbolIndex.Count < m_Reel.activeSymbolCount) return;
            int index = startSymbolIndex.Count - 1;
            for (int i = 0; i < m_Reel.activeSymbolCount; i++) {
                var tempSymbol = m_Reel.SetSymbol(i, startSymbolIndex[index]);
                tempSymbol.SetState(SymbolState.NOT_APPEAR);
                index--;
            }
        }
        protected override IEnumerator IdleState() {
            onIdle?.Invoke();
            m_IsStop  = false;
            while (m_SpinState == SpinState.IdleState) {
                yield return null;
            }
            // Read once here, so ready, spin and slowdown all use the reverse flag in effect when
            // idle ended.
            m_GlobalDir = reverse ? 1 : -1;
        }

        protected override IEnumerator ReadyState() {
            onReady?.Invoke();
            // The ready offset is used as configured when moving down and negated when moving up.
            yield return StartCoroutine(MoveSymbolsRelativeCoroutine(m_GlobalDir == -1 ? m_ReadySpinRelativePosY : m_ReadySpinRelativePosY * -1f,
                m_ReadySpinDuration
              , m_ReadySpinCurve));
            m_SpinState = SpinState.StartState;
        }

        protected override IEnumerator StartState() {
            onSpin?.Invoke();
            int sipnSubIndex  = GetSubIndex(SymbolState.SPIN);
            var spinSpeed     = CalcSpinSpeed(m_GlobalDir);
            while (m_SpinState == SpinState.StartState) {
                if (m_IsStop) {
                    // Reels listed in reelCloneInfo slow down over 0.45 s, other reels over 0.25
                    // s. The state changes without a yield, which ends this loop on the same
                    // frame.
                    if (m_Slot.reelCloneInfo.ContainsIndex(m_Reel.index)) {
                        m_SlowdownSpinDuration = 0.45f;
                    } else {
                        m_SlowdownSpinDuration = 0.25f;
                    }
                    
                    m_SpinState             = SpinState.SlowdownState;
                } else {
                    // The distance per frame is speed times smoothDeltaTime, so the spin rate does
                    // not depend on frame rate.
                    float speed = spinSpeed * Time.smoothDeltaTime;
                    MoveSymbols(speed);
                    SwapSymbols(m_GlobalDir, SymbolState.SPIN, sipnSubIndex);
                    yield return null;
                }
                
            }
        }

        protected override IEnumerator SlowdownState() {
            int       normalSubIndex    = GetSubIndex(SymbolState.NORMAL);
            // Symbols already on the reel switch to NORMAL, but symbols swapped in during the
            // first slowdown phase are still created as SPIN.
            m_Reel.SetAllSymbolsState(SymbolState.NORMAL, true, normalSubIndex);
            Symbol    targetSymbol      = null;
            float     targetSymbolOriginDist = 0f;
            float     findTargetSymbolTime        = 0f;
            int       dir               = m_GlobalDir;
            var       spinSpeed         = CalcSpinSpeed(dir);
            int       sipnSubIndex      = GetSubIndex(SymbolState.SPIN);
            while (m_SpinState == SpinState.SlowdownState) {
                float dt = Time.smoothDeltaTime;
                // Phase one keeps spinning at full speed until at least one symbol is swapped in,
                // then places the stop symbol at the end where symbols enter.
                if (targetSymbol == null) {
                    float speed = spinSpeed * Time.smoothDeltaTime;
                    MoveSymbols(speed);
                    int count = SwapSymbols(dir, SymbolState.SPIN, sipnSubIndex);
                    if (count > 0) {
                        int symbolIndex                = 0;
                        int stopSymbolReelStripsIndex1 = 0;
                        // Moving up, the new symbol enters at list index 0 and the strip goes to
                        // stop + extra - 1 + active. Moving down, it enters at the last index and
                        // the strip goes to stop - extra; for example, stop 10 with extra 1 gives
                        // 9.
                        if (dir == 1) {
                            stopSymbolReelStripsIndex1 = (m_Reel.GetReelStripsStopSymbolIndex() + m_Reel.extraSymbolCount - 1) + (m_Reel.activeSymbolCount);
                            symbolIndex                = 0;
                        } else {
                            stopSymbolReelStripsIndex1 = m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount;
                            symbolIndex                = m_Reel.symbolCount - 1;
                        }

                        // A pending nudge shifts the landing strip position by m_NudgeIndex
                        // symbols.
                        if (m_IsNudge) stopSymbolReelStripsIndex1 += m_NudgeIndex;
                        m_Reel.JumpReelStrips(stopSymbolReelStripsIndex1);
                        targetSymbol           = m_Reel.SetSymbolIncludeExtraSymbolsWithReelStripsIndex(symbolIndex, m_Reel.GetReelStripsCurrentIndex());
                        // The target's position at placement; the eased move in phase two is
                        // measured from this value.
                        targetSymbolOriginDist = CalcDist(targetSymbol.transform.localPosition);
                        onSlowdownStart?.Invoke();
                    }

                    // Time spent in phase one is later subtracted from the slowdown duration.
                    findTargetSymbolTime += dt;
                } else {
                    // A force stop divides the duration by forceStopSpeed. m_OverTime and the
                    // search time are then subtracted, and MoveSymbolsRelativeCoroutine turns a
                    // result of zero or less into a near-instant move.
                    float duration      = CalcDurationForForceStop(m_SlowdownSpinDuration);
                    duration                      -= m_OverTime + findTargetSymbolTime;
                    float dist = 0f;
                    if (dir == 1) {
                        // The target eases to the base line on the side it travels toward, plus
                        // m_SlowdownSpinRelativePosY; EndState moves that overshoot back.
                        dist = m_TopBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY ; 
                    } else {
                        dist = m_BottomBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY ;
                    }
                    yield return StartCoroutine(MoveSymbolsRelativeCoroutine(dist, duration, m_SlowdownSpinCurve));
                    m_SpinState = SpinState.EndState;
                    // Skips the extra frame wait; the loop then exits because the state has
                    // changed.
                    continue;
                }

                yield return null;
            }

            onSlowdownEnd?.Invoke();
            
            int appearSubIndex    = GetSubIndex(SymbolState.APPEAR);
            int notAppearSubIndex = GetSubIndex(SymbolState.NOT_APPEAR);
            // Extra symbols at both ends become NOT_APPEAR, and inner symbols become APPEAR unless
            // the reel reports them sticky. With extraSymbolCount 1 and 5 symbols, indexes 0 and 4
            // get NOT_APPEAR.
            for (int i = 0; i < m_Reel.SymbolListCount; i++) {
                if (i < m_Reel.extraSymbolCount || i >= m_Reel.SymbolListCount - m_Reel.extraSymbolCount) {
                    m_Reel.GetSymbolIncludeExtraSymbols(i, false).SetState(SymbolState.NOT_APPEAR, notAppearSubIndex);
                } else {
                    if (!m_Reel.IsStickySymbol(i)) {
                        m_Reel.GetSymbolIncludeExtraSymbols(i, false).SetState(SymbolState.APPEAR, appearSubIndex);
                    }
                }
            }
        }

        protected override IEnumerator EndState() {
            // Moves back by the overshoot that SlowdownState added.
            var dist = -m_SlowdownSpinRelativePosY;
            yield return StartCoroutine(MoveSymbolsRelativeCoroutine(dist,
                m_EndSpinDuration,
                m_EndSpinCurve));
            // With a nudge pending, correction is left to NudgeState. Otherwise the list is
            // realigned to the stop index and the reel returns to idle before onEnd fires.
            if (m_IsNudge) m_SpinState = SpinState.NudgeState;
            else {
                int normalSubIndex = GetSubIndex(SymbolState.NORMAL);
                CorrectSymbols(SymbolState.NORMAL, normalSubIndex);
                ForceUpdateSymbolsPos();
                m_SpinState = SpinState.IdleState;
            }
            onEnd?.Invoke();
        }
        
        private void StopSymbols() {
            for (int i = 0; i < m_Reel.activeSymbolCount; i++) {
                var tempSymbol = m_Reel.GetSymbol(i, false);
                tempSymbol.SetState(SymbolState.SPIN_STOP);
            }
        }

        protected override IEnumerator NudgeState() {
            // A negative m_NudgeIndex gives dir 1 and a downward move; a positive one gives dir -1
            // and an upward move.
            var dir         = m_NudgeIndex < 0 ? 1 : -1;
            var targetInterval = m_NudgeInterval;
            int nudgeCount       = Mathf.Abs(m_NudgeIndex);
            float moveDist;
            // Step mode makes |m_NudgeIndex| moves of one symbol height; otherwise a single move
            // covers the whole distance. Index -3 with height 2 gives three moves of -2, or one
            // move of -6.
            if (m_NudgeStepMove) {
                moveDist = m_SymbolSize.y;
            } else {
                moveDist = m_SymbolSize.y * nudgeCount;
                nudgeCount = 1;
            }
            moveDist *= -dir;

            while (m_SpinState == SpinState.NudgeState) {
                // Until m_NudgeImmediately is true, the loop only waits frame by frame.
                if (m_NudgeImmediately) {
                    for (int i = 0; i < nudgeCount; i++) {
                        var tempInterval = targetInterval;
                        if (tempInterval > 0) {
                            yield return new WaitForSeconds(targetInterval);
                            tempInterval = 0;
                        }

                        yield return StartCoroutine(MoveSymbolsRelativeCoroutine(moveDist, m_NudgeDuration, m_NudgeCurve));
                    }

                    // With default arguments, symbols swapped in by the correction get NORMAL at
                    // sub-index 0.
                    CorrectSymbols();
                    ForceUpdateSymbolsPos();
                    m_SpinState = SpinState.IdleState;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Each frame moves every symbol by the change in curve(t/duration) * dist, so the total
        /// move is (curve(1) - curve(0)) * dist. Symbols that cross a swap line are recycled as
        /// NORMAL in the direction of that frame's move.
        /// </summary>
        private IEnumerator MoveSymbolsRelativeCoroutine(float dist, float duration, AnimationCurve curve) {
            if (duration <= 0) duration = 0.00001f;
            var currentTime = 0f;
            var normalSubIndex = GetSubIndex(SymbolState.NORMAL);
            while (true) {
                float prevMoveDist = curve.Evaluate(currentTime / duration) * dist;
                currentTime        += Time.smoothDeltaTime;
                // The clamp makes the last frame land exactly on t = 1 before the loop breaks.
                currentTime        =  Mathf.Clamp(currentTime, 0f, duration);

                float currentMoveDist = curve.Evaluate(currentTime / duration) * dist;
                currentMoveDist -= prevMoveDist;
                for (int i = 0; i < m_Reel.SymbolListCount; i++) {
                    var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                    SetPos(symbol, CalcDist(symbol.transform.localPosition) + currentMoveDist);
                }

                int dir = currentMoveDist < 0 ? -1 : 1;
                SwapSymbols(dir, SymbolState.NORMAL, normalSubIndex);

                if (currentTime >= duration) break;
                yield return null;
            }
        }

        /// <summary>
        /// A symbol is valid until it passes the swap line it travels toward: moving up it must
        /// stay at or below the top line, and moving down at or above the bottom line.
        /// </summary>
        private bool ValidSymbolPos(Symbol symbol, int dir) {
            float symbolDist = CalcDist(symbol.transform.localPosition);
            if (dir == 1) {
                return m_TopSwapLineY >= symbolDist;
            } else {
                return m_BottomSwapLineY <= symbolDist;
            }
        }

        /// <summary>
        /// Checks only the leading symbol on each pass and swaps until one is inside its line or
        /// symbolCount swaps have been made. SlowdownState uses the returned count to tell when a
        /// symbol has entered.
        /// </summary>
        private int SwapSymbols(int dir, SymbolState state = SymbolState.NORMAL, int subIndex = 0) {
            int count = 0;
            for (int i = 0; i < m_Reel.symbolCount; i++) {
                Symbol checkSymbol = null;
                if (dir == 1) {
                    checkSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                } else {
                    checkSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                }

                if (!ValidSymbolPos(checkSymbol, dir)) {
                    count++;
                    SwapSymbol(dir, state, subIndex);
                } else {
                    break;
                }
            }

            return count;
        }

        /// <summary>
        /// Destroys the leading symbol and creates the strip entry next to the trailing symbol's
        /// index, one symbol height beyond it. Moving down, a trailing symbol at y 4 with height 2
        /// yields a new symbol at 6.
        /// </summary>
        private void SwapSymbol(int dir, SymbolState state = SymbolState.NORMAL, int subIndex = 0) {
            Symbol firstSymbol, lastSymbol;
            if (dir == 1) {
                firstSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                lastSymbol  = m_Reel.GetSymbolIncludeExtraSymbols(0);
                m_Reel.JumpReelStrips(lastSymbol.reelStripsIndex - 1);
            } else {
                firstSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                lastSymbol  = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                m_Reel.JumpReelStrips(lastSymbol.reelStripsIndex + 1);
            }

            m_Reel.DestroySymbol(firstSymbol);
            Symbol symbol = null;
            symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex(), dir == 1);
            symbol.transform.SetParent(this.transform, false);
            symbol.transform.SetAsFirstSibling();
            float newSymbolDist = CalcDist(lastSymbol.transform.localPosition) + (m_SymbolSize.y * -dir);
            SetPos(symbol, newSymbolDist);
            symbol.SetState(state, subIndex);
        }

        
        /// <summary>
        /// Finds the first symbol whose strip index equals the stop index minus extraSymbolCount,
        /// wrapped by CalcReelStripsIndex. It then swaps downward that many times so that symbol
        /// becomes index 0; if no symbol matches, nothing is swapped.
        /// </summary>
        private void CorrectSymbols(SymbolState state = SymbolState.NORMAL, int subIndex = 0) {
            int nextReelStripsIndex = m_Reel.CalcReelStripsIndex(m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount);
            var targetIndex         = 0;
            for (int i = 0; i < m_Reel.symbolCount; i++) {
                var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                if (symbol.reelStripsIndex == nextReelStripsIndex) {
                    targetIndex = i;
                    break;
                }
            }

            for (int i = 0; i < targetIndex; i++) {
                SwapSymbol(-1, state, subIndex);
            }
        }

        private void MoveSymbols(float speed) {
            for (int i = 0; i < m_Reel.SymbolListCount; i++) {
                var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition) + speed);
            }
        }
        
        /// <summary>
        /// Z grows by 0.05 per unit of Y, minus the reel offset: y 4 on reel 2 gives 0.2 - 0.05 =
        /// 0.15.
        /// </summary>
        private float GetZ(float ty) {
            return (ty * 0.05f) - m_ReelIndexZ;
        }

        /// <summary>
        /// The configured speed is made negative whatever its sign, then flipped for dir 1: 10 or
        /// -10 gives -10 when moving down and 10 when moving up.
        /// </summary>
        protected virtual float CalcSpinSpeed(int dir) {
            var spinSpeed = m_SpinSpeed < 0f ? m_SpinSpeed : -m_SpinSpeed;
            if (dir == 1) spinSpeed *= -1;
            return spinSpeed;
        }

        private float CalcDurationForForceStop(float duration) {
            if (m_IsForceStop) duration /= forceStopSpeed;
            
            return duration;
        }

        /// <summary>
        /// Position reads and writes in this class go through CalcDist and SetPos; SetPos always
        /// resets x to 0.
        /// </summary>
        protected virtual float CalcDist(Vector3 pos) {
            return pos.y;
        }

        protected virtual void SetPos(Symbol symbol, float dist) {
            symbol.transform.localPosition = new Vector3(0, dist, GetZ(dist));
        }
        
        /// <summary>
        /// Reapplies SetPos to the first symbolCount list entries, so their z matches their current
        /// y.
        /// </summary>
        public override void ForceUpdateSymbolsPos() {
            for (int i = 0; i < m_Reel.symbolCount; i++) {
                var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition));
            }
        }
    }
}
