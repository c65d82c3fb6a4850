/*
 * Drives one vertical slot reel through idle, ready, spin, slowdown, end and nudge coroutine
 * states, moving symbol objects along local y and recycling them at the reel edges. Each state
 * coroutine hands off to the next by setting m_SpinState, and the direction picked when idle ends
 * is kept in m_GlobalDir for the later states. After each move, SwapSymbols destroys any symbol
 * that crossed the leading swap line and creates one from the reel strip on the opposite edge.
 * Slowdown plants a target symbol taken from the stop index and eases it onto the far base line,
 * and CorrectSymbols then realigns the list with the stop result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALNEDOR.Slot
{
    public class Slot11_VerticalSpin : BaseReelSpin
    {
        /// <summary>
        /// Per-reel depth offset subtracted in GetZ, set in Init to reel index times 0.025 (index 2
        /// gives 0.05).
        /// </summary>
        protected float m_ReelIndexZ;

        /// <summary>
        /// Swap lines lie on the reel's outer edges; a symbol past the leading one is recycled by
        /// SwapSymbols, and the base lines sit half a symbol inside them where edge symbols rest.
        /// </summary>
        protected float m_BottomSwapLineY;
        protected float m_BottomBaseLineY;

        protected float m_TopSwapLineY;
        protected float m_TopBaseLineY;

        /// <summary>
        /// Symbol ids that replace the strip symbols on startup, read from the end backwards; used
        /// only when the list has at least SymbolListCount entries.
        /// </summary>
        [SerializeField]
        private List<int> initialSymbol;

        /// <summary>
        /// Assigned when IdleState ends from reverse, so it stays fixed for the whole spin.
        /// </summary>
        protected int m_GlobalDir;        // 스핀 방향 (1이면 상단, -1이면 하단)

        public override void Init()
        {
            base.Init();

            // With symbol height 100 and symbolCount 5, the top swap line is 250, the bottom is
            // -250, and the base lines are 200 and -200.
            m_TopSwapLineY = m_SymbolSize.y * m_Reel.symbolCount * 0.5f;
            m_BottomSwapLineY = m_TopSwapLineY * -1f;

            m_TopBaseLineY = m_TopSwapLineY - m_SymbolSizeHalf.y;
            m_BottomBaseLineY = m_BottomSwapLineY + m_SymbolSizeHalf.y;

            m_ReelIndexZ = m_Reel.index * 0.025f;

            // Needs the swap and base lines above, because the default symbols are placed from
            // m_BottomBaseLineY.
            CreateDefaultSymbols();
        }

        // 릴의 개별 심볼 생성
        protected void CreateDefaultSymbols()
        {
            // Each pass takes the current strip entry and then advances the strip, so consecutive
            // strip entries stack upward; in the example above they land at -200, -100, 0, 100 and
            // 200.
            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                Symbol symbol = null;
                symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex());
                m_Reel.NextReelStrips();

                symbol.transform.SetParent(transform, false);
                SetPos(symbol, m_BottomBaseLineY + i * m_SymbolSize.y);
            }
            
            // Too few initial ids leaves the strip-built symbols as they are.
            if (initialSymbol.Count < m_Reel.SymbolListCount)
            {
                return;
            }

            // s counts down while i counts up, so list index 0 gets the last id in initialSymbol.
            int s = initialSymbol.Count - 1;
            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {   
                var symbol = m_Reel.SetSymbol(i, initialSymbol[s]);
                symbol.SetState(SymbolState.NOT_APPEAR);
                s -= 1;
            }
        }

        /* 릴 스핀 상태: Idle */
        protected override IEnumerator IdleState()
        {
            if (onIdle != null)
            {
                onIdle.Invoke();
            }
             // Clears any stop request left from the previous spin before waiting for a new one.
             m_IsStop = false; 
            while (m_SpinState == SpinState.IdleState)
            {
                yield return null;
            }
            // reverse selects 1 (symbols move up, positive speed); otherwise -1 (symbols move
            // down), matching CalcSpinSpeed.
            m_GlobalDir = (reverse) ? 1 : -1;
        }

        /* 릴 스핀 상태: Ready */
        protected override IEnumerator ReadyState()
        {
            if (onReady != null)
            {
                onReady.Invoke();
            }

            // The ready offset is negated for an upward spin so the pre-spin move mirrors the
            // downward case.
            yield return StartCoroutine(MoveSymbolsRelativeCoroutine((m_GlobalDir == -1) ? m_ReadySpinRelativePosY : m_ReadySpinRelativePosY * -1f, m_ReadySpinDuration, m_ReadySpinCurve));
            

            m_SpinState = SpinState.StartState;

        }

        protected override IEnumerator StartState()
        {
            if (onSpin != null)
            {
                onSpin.Invoke();
            }

            // Sub index and speed are computed once, so a speed change takes effect on the next
            // spin only.
            int spinSubIndex = GetSubIndex(SymbolState.SPIN);
            float spinSpeed = CalcSpinSpeed(m_GlobalDir);

            while (m_SpinState == SpinState.StartState)
            {
                if (m_IsStop)
                {
                    // Compares the blank flag of the next strip entry with that of the stop entry.
                    ReelStripsSymbolInfo curInfo = m_Reel.GetReelStrips().GetInfo(m_Reel.GetReelStripsCurrentIndex());
                    ReelStripsSymbolInfo info = m_Reel.GetReelStrips().GetInfo(m_Reel.GetReelStripsStopSymbolIndex());

                    // When both are blank or both non-blank, the symbol at list index 0 alone is
                    // shifted by a full spinSpeed (not scaled by frame time) and a swap runs; when
                    // they differ nothing moves before slowdown.
                    if (SymbolManager.Instance.IsBlank(curInfo.id))
                    {
                        if (SymbolManager.Instance.IsBlank(info.id))
                        {
                            MoveSymbolOneCell(spinSpeed);
                            SwapSymbols(m_GlobalDir, SymbolState.SPIN, spinSubIndex);
                        }
                    }
                    else
                    {
                        if (!SymbolManager.Instance.IsBlank(info.id))
                        {
                            MoveSymbolOneCell(spinSpeed);
                            SwapSymbols(m_GlobalDir, SymbolState.SPIN, spinSubIndex);
                        }
                    }

                    m_SpinState = SpinState.SlowdownState;
                    yield break;
                }

                // Frame-scaled distance; the sign from CalcSpinSpeed sets the direction.
                float speed =  spinSpeed * Time.smoothDeltaTime;

                MoveSymbols(speed);
                SwapSymbols(m_GlobalDir, SymbolState.SPIN, spinSubIndex);

                yield return null;
            }
        }

        /// <summary>
        /// Moves only list index 0, leaving the other symbols where they are.
        /// </summary>
        private void MoveSymbolOneCell(float speed)
        {
            Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(0);

            SetPos(symbol, CalcDist(symbol.transform.localPosition) + speed );

        }

        protected override IEnumerator SlowdownState()
        {
            int normalSubIndex = GetSubIndex(SymbolState.NORMAL);
            // All current symbols switch to NORMAL, while those created during the remaining
            // run-in still use the SPIN sub index.
            m_Reel.SetAllSymbolsState(SymbolState.NORMAL, true,normalSubIndex);
            
            Symbol targetSymbol = null;
            float targetSymbolOriginDist = 0f;
            // Frames spent searching for the target are subtracted from the ease duration so the
            // total slowdown time stays near m_SlowdownSpinDuration.
            float findTargetSymbolTime = 0f;

            int dir = m_GlobalDir;
            float spinSpeed = CalcSpinSpeed(dir);
            int spinSubIndex = GetSubIndex(SymbolState.SPIN);

            while (m_SpinState == SpinState.SlowdownState)
            {
                float dt = Time.smoothDeltaTime;

                if (targetSymbol == null)
                {
                    float speed = spinSpeed * Time.smoothDeltaTime;

                    MoveSymbols(speed);
                    int swapIndex = SwapSymbols(dir, SymbolState.SPIN, spinSubIndex);

                    // The first swap after the stop supplies a freshly created edge symbol to turn
                    // into the target.
                    if (swapIndex > 0)
                    {
                        int symbolIndex = 0;
                        int reelStripsIndex = 0;

                        if (dir == 1)
                        {
                            // For an upward spin the new symbol enters at list index 0 (bottom)
                            // and must finish at the top, so it takes the strip entry for the
                            // topmost cell of the result, one below stop plus extra plus active
                            // count.
                            reelStripsIndex = (m_Reel.GetReelStripsStopSymbolIndex() + m_Reel.extraSymbolCount - 1) + m_Reel.activeSymbolCount;
                            symbolIndex = 0;
                        }
                        else
                        {
                            // For a downward spin the new symbol enters at the last index (top)
                            // and must finish at the bottom, so it takes the entry
                            // extraSymbolCount below the stop.
                            reelStripsIndex = m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount ;
                            symbolIndex = m_Reel.symbolCount - 1;
                        }

                        if (m_IsNudge)
                        {
                            // Shifts the landing by m_NudgeIndex cells; NudgeState later moves the
                            // reel by the same count.
                            reelStripsIndex += m_NudgeIndex;
                        }

                        m_Reel.JumpReelStrips(reelStripsIndex);
                        targetSymbol = m_Reel.SetSymbolIncludeExtraSymbolsWithReelStripsIndex(symbolIndex, m_Reel.GetReelStripsCurrentIndex());

                        targetSymbolOriginDist = CalcDist(targetSymbol.transform.localPosition);

                        if (onSlowdownStart != null)
                        {
                            onSlowdownStart.Invoke();
                        }
                    }

                    // Counted in the frame the target is found too.
                    findTargetSymbolTime += dt;
                }
                else
                {
                    // Force stop shortens the ease; a result of zero or less is handled in
                    // MoveSymbolsRelativeCoroutine by finishing in one step.
                    float duration = CalcDurationForForceStop(m_SlowdownSpinDuration);
                    duration -= m_OverTime + findTargetSymbolTime;

                    float dist = 0f;
                    if (dir == 1)
                    {
                        // Distance from where the target was found to the far base line, plus the
                        // overshoot that EndState takes back; with top base 200 and the target at
                        // -240, dist is 440 plus the overshoot.
                        dist = (m_TopBaseLineY - targetSymbolOriginDist) + m_SlowdownSpinRelativePosY;
                    }
                    else
                    {
                        dist = (m_BottomBaseLineY - targetSymbolOriginDist) + m_SlowdownSpinRelativePosY;
                    }

                    yield return StartCoroutine(MoveSymbolsRelativeCoroutine(dist, duration, m_SlowdownSpinCurve));

                    // Leaves the loop on the next check; the code after the loop still runs before
                    // EndState.
                    m_SpinState = SpinState.EndState;
                    continue;
                }

                yield return null;
            }

            if (onSlowdownEnd != null)
            {
                onSlowdownEnd.Invoke();
            }

            int appearSubIndex = GetSubIndex(SymbolState.APPEAR);
            int notAppearSubIndex = GetSubIndex(SymbolState.NOT_APPEAR);

            for (int i = 0; i < m_Reel.SymbolListCount; ++i)
            {
                // The first and last extraSymbolCount list entries are hidden, and the active ones
                // in between play APPEAR unless the reel marks them sticky.
                if (i < m_Reel.extraSymbolCount || i >= m_Reel.SymbolListCount - m_Reel.extraSymbolCount)
                {
                    m_Reel.GetSymbolIncludeExtraSymbols(i).SetState(SymbolState.NOT_APPEAR, notAppearSubIndex);
                }
                else
                {
                    if (m_Reel.IsStickySymbol(i))
                    {
                        continue;
                    }

                    m_Reel.GetSymbolIncludeExtraSymbols(i).SetState(SymbolState.APPEAR, appearSubIndex);
                }
            }
        }

        protected override IEnumerator EndState()
        {
            // Undoes the overshoot added in SlowdownState.
            float dist = -m_SlowdownSpinRelativePosY;

            yield return StartCoroutine(MoveSymbolsRelativeCoroutine(dist, m_EndSpinDuration, m_EndSpinCurve));

            if (m_IsNudge)
            {
                m_SpinState = SpinState.NudgeState;
            }
            else
            {
                int normalSubIndex = GetSubIndex(SymbolState.NORMAL);
                // Realigns the list to the stop result before returning to idle; with a nudge this
                // happens at the end of NudgeState.
                CorrectSymbols(SymbolState.NORMAL,normalSubIndex);
                ForceUpdateSymbolsPos();
                m_SpinState = SpinState.IdleState;
            }

            // onEnd fires after m_SpinState has already been set to the next state.
            if (onEnd != null)
            {
                onEnd.Invoke();
            }

            int endSubIndex = GetSubIndex(SymbolState.SPIN_STOP);

            for (int i = 0; i < m_Reel.activeSymbolCount; ++i)
            {
                m_Reel.GetSymbol(i).SetState(SymbolState.SPIN_STOP, endSubIndex);
            }
        }

        protected override IEnumerator NudgeState()
        {
            // A positive m_NudgeIndex gives dir -1, and moveDist is multiplied by -dir, so the
            // reel moves up: index 2 with height 100 gives two steps of +100, or one move of +200
            // when step moves are off.
            int dir = (m_NudgeIndex < 0) ? 1 : -1;
            float targetInterval = m_NudgeInterval;

            int nudgeCount = Mathf.Abs(m_NudgeIndex);

            float moveDist;

            if (m_NudgeStepMove)
            {
                moveDist = m_SymbolSize.y;
            }
            else
            {
                moveDist = m_SymbolSize.y * nudgeCount;
                nudgeCount = 1;
            }

            moveDist *= -dir;

            while (m_SpinState == SpinState.NudgeState)
            {
                // Without m_NudgeImmediately the coroutine only waits each frame while the state
                // stays NudgeState.
                if (m_NudgeImmediately)
                {
                    for (int i = 0; i < nudgeCount; ++i)
                    {
                        // tempInterval is local to each step, so a positive interval is waited
                        // before every step.
                        float tempInterval = targetInterval;
                        if (tempInterval > 0)
                        {
                            yield return new WaitForSeconds(targetInterval);
                            tempInterval = 0f;
                        }

                        yield return StartCoroutine(MoveSymbolsRelativeCoroutine(moveDist, m_NudgeDuration, m_NudgeCurve));
                    }

                    // Without arguments this resets symbols to NORMAL with sub index 0.
                    CorrectSymbols();
                    ForceUpdateSymbolsPos();
                    m_SpinState = SpinState.IdleState;
                }

                yield return null;
            }
        }

        private IEnumerator MoveSymbolsRelativeCoroutine(float dist, float duration, AnimationCurve curve)
        {
            // A tiny duration makes the first frame clamp to the end, so the whole move happens at
            // once without dividing by zero.
            if (duration <= 0f)
            {
                duration = 0.00001f;
            }

            float currentTime = 0f;
            int normalSubIndex = GetSubIndex(SymbolState.NORMAL);

            while (true)
            {
                // Only the change in curve value between frames is applied, so the total move is
                // (curve(1) - curve(0)) * dist; a 0-to-1 curve with dist 50 moves exactly 50.
                float prevMoveDist = curve.Evaluate(currentTime / duration) * dist;

                currentTime += Time.smoothDeltaTime;
                currentTime = Mathf.Clamp(currentTime, 0f, duration);

                float currentMoveDist = curve.Evaluate(currentTime / duration) * dist;
                currentMoveDist -= prevMoveDist;

                for (int i = 0; i < m_Reel.SymbolListCount; ++i)
                {
                    Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                    SetPos(symbol, CalcDist(symbol.transform.localPosition) + currentMoveDist);
                }

                // Swap direction follows this frame's movement, so overshoot and return on eased
                // curves recycle on the correct edge.
                int dir = currentMoveDist < 0f ? -1 : 1;
                SwapSymbols(dir,SymbolState.NORMAL,normalSubIndex);

                if (currentTime >= duration)
                {
                    break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// True while the symbol is still inside the swap line it is moving toward: at or below the
        /// top line when moving up, at or above the bottom line when moving down.
        /// </summary>
        private bool ValidSymbolPos(Symbol symbol, int dir)
        {
            float y = CalcDist(symbol.transform.localPosition);

            if (dir == 1)
            {
                if (m_TopSwapLineY >= y)
                {
                    return true;
                }
            }
            else
            {
                if (m_BottomSwapLineY <= y)
                {
                    return true;
                }
            }

            return false;
        }

        // 이동 방향에 따라 뒤에 있는 심볼이 맨 앞에 오도록 스왑
        private int SwapSymbols(int dir, SymbolState state = SymbolState.NORMAL, int subIndex = 0)
        {
            int swapIndex = 0;

            // At most symbolCount recycles per call; the index from the loop is replaced by the
            // leading symbol, which changes after each swap.
            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);

                if (dir == 1)
                {
                    symbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                }
                else
                {
                    symbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                }

                if (ValidSymbolPos(symbol, dir) == false)
                {
                    ++swapIndex;
                    SwapSymbol(dir, state, subIndex);
                }
                else
                {
                    break;
                }
            }

            // The count lets SlowdownState detect that a new edge symbol was created.
            return swapIndex;
        }

        private void SwapSymbol(int dir, SymbolState state = SymbolState.NORMAL, int subIndex = 0)
        {
            Symbol removeTargetSymbol;
            Symbol otherSideSymbol;

            if (dir == 1)
            {
                removeTargetSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                otherSideSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);

                // Moving up, the new symbol goes below the bottom one, so the strip is positioned
                // one entry before that symbol's index; moving down it is one entry after the top
                // symbol's.
                m_Reel.JumpReelStrips(otherSideSymbol.reelStripsIndex - 1);
            }
            else
            {
                removeTargetSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                otherSideSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                
                m_Reel.JumpReelStrips(otherSideSymbol.reelStripsIndex + 1);
            }

            m_Reel.DestroySymbol(removeTargetSymbol);

            // 비런일 경우 릴 스트립스를 하나 더 넘김 (while spinning: the cells laid from the stop on, in NORMAL, keep the
            // strip's order, so a result that does not alternate symbol and blank shows as dealt)
            if (otherSideSymbol.blank)
            {
                if (state == SymbolState.SPIN && SymbolManager.Instance.IsBlank(m_Reel.GetReelStrips().GetInfo(m_Reel.GetReelStripsCurrentIndex()).id))
                {
                    m_Reel.NextReelStrips();
                }
            }
            else
            {
                if (state == SymbolState.SPIN && !SymbolManager.Instance.IsBlank(m_Reel.GetReelStrips().GetInfo(m_Reel.GetReelStripsCurrentIndex()).id))
                {
                    m_Reel.NextReelStrips();
                }
            }

            Symbol newSymbol = null;
            // The second argument is true only for upward moves.
            newSymbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex(), (dir == 1));
            newSymbol.transform.SetParent(transform, false);

            // One symbol height beyond the opposite-edge symbol: below it when moving up, above it
            // when moving down.
            float y = CalcDist(otherSideSymbol.transform.localPosition) + (m_SymbolSize.y * -dir);

            SetPos(newSymbol, y);
            newSymbol.SetState(state, subIndex);
        }

        private void CorrectSymbols(SymbolState state = SymbolState.NORMAL, int subIndex = 0)
        {
            // The strip index that belongs at list index 0 once the stop result is in place.
            int wantedReelStripsIndex = m_Reel.CalcReelStripsIndex(m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount);
            int correctCount = 0;

            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);

                // If no symbol matches, correctCount stays 0 and nothing is swapped.
                if (symbol.reelStripsIndex == wantedReelStripsIndex)
                {
                    correctCount = i;
                    break;
                }
            }

            // Each downward swap drops list index 0 and adds one above the top, so a match found
            // at index 2 needs two swaps to reach index 0.
            for (int i = 0; i < correctCount; ++i)
            {
                SwapSymbol(-1, state, subIndex);
            }
        }

        private void MoveSymbols(float speed)
        {
            for (int i = 0; i < m_Reel.SymbolListCount; ++i)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition) + speed);
            }
        }

        private float GetZ(float ty)
        {
            // z grows with y at 0.05 per unit, less the reel offset; y 200 on reel 2 gives 10 -
            // 0.05 = 9.95.
            return (ty * 0.05f - m_ReelIndexZ);
        }

        protected virtual float CalcSpinSpeed(int dir)
        {
            // Ignores the sign of m_SpinSpeed: 3000 or -3000 both give -3000 for dir -1 and 3000
            // for dir 1.
            float spinSpeed = (m_SpinSpeed < 0f) ? m_SpinSpeed : -m_SpinSpeed;

            if (dir == 1)
            {
                spinSpeed *= -1;
            }

            return spinSpeed;
        }

        private float CalcDurationForForceStop(float duration)
        {
            if (m_IsForceStop)
            {
                // A forceStopSpeed of 2 turns a 0.6 second duration into 0.3.
                duration /= forceStopSpeed;
            }

            return duration;
        }

        /// <summary>
        /// Distance along the reel axis is local y; SetPos also resets x to 0 and recomputes z from
        /// that distance.
        /// </summary>
        protected virtual float CalcDist(Vector3 pos) { return pos.y; }
        protected virtual void SetPos(Symbol symbol, float dist) { symbol.transform.localPosition = new Vector3(0f, dist, GetZ(dist)); }

        /// <summary>
        /// Rewrites each position with its own y so x and z are recomputed after swaps.
        /// </summary>
        public override void ForceUpdateSymbolsPos()
        {
            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition));
            }
        }
    }
}
