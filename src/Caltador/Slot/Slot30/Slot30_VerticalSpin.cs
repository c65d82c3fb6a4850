/*
 * Spins one slot reel vertically. Symbols sit along local y between swap lines at plus and minus
 * half the strip height. Each frame they move, and any that cross a swap line are recycled to the
 * other end, so a fixed set of objects scrolls through the reel strip. Coroutine states run Idle,
 * Ready (wind-up), Start (constant speed until a stop), Slowdown (pick a target symbol and ease it
 * into place), End (settle), then Idle or Nudge. m_GlobalDir is fixed when Idle ends: -1 moves
 * symbols down and 1 moves them up. Bonus reels force sub-index 1 on every state change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot30
{
    public class Slot30_VerticalSpin : BaseReelSpin
    {
        /// <summary>
        /// A depth offset of 0.025 per reel index, which GetZ subtracts from every symbol's z.
        /// </summary>
        protected float m_ReelIndexZ;

        // position threshold
        protected float m_BottomSwapLineY;
        /// <summary>
        /// Base lines are the centres of the outermost slots, half a symbol inside the swap lines.
        /// For example, a symbol height of 2, 5 symbols and a half-height of 1 give swap lines at
        /// ±5 and base lines at ±4.
        /// </summary>
        protected float m_BottomBaseLineY;
        protected float m_TopSwapLineY;
        protected float m_TopBaseLineY;

        /// <summary>
        /// -1 moves symbols down the reel and 1 moves them up. It is set only when Idle ends, so it
        /// stays constant for the whole spin.
        /// </summary>
        protected int m_GlobalDir;

        /// <summary>
        /// When set, every state change on this reel uses sub-index 1 instead of GetSubIndex.
        /// </summary>
        [SerializeField] private bool m_IsBonusReel;

        public override void Init()
        {
            base.Init();

            // calc position information value
            m_TopSwapLineY = m_SymbolSize.y * m_Reel.symbolCount * 0.5f;
            m_BottomSwapLineY = -m_TopSwapLineY;

            m_TopBaseLineY = m_TopSwapLineY - m_SymbolSizeHalf.y;
            m_BottomBaseLineY = m_BottomSwapLineY + m_SymbolSizeHalf.y;

            m_ReelIndexZ = m_Reel.index * 0.025f;

            CreateDefaultSymbols();
        }

        // create symbols
        protected void CreateDefaultSymbols()
        {
            // Stacks symbolCount symbols upward from the bottom base line, one size apart, taking
            // consecutive reel-strip entries from the strip's current index.
            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                Symbol symbol = null;
                symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex(), false);
                m_Reel.NextReelStrips();
                symbol.transform.SetParent(this.transform, false);
                SetPos(symbol, m_BottomBaseLineY + (i * m_SymbolSize.y));
                symbol.transform.SetAsFirstSibling();
            }
        }

        protected override IEnumerator IdleState()
        {
            if (this.onIdle != null) this.onIdle.Invoke();
            m_IsStop = false;

            while (m_SpinState == SpinState.IdleState)
            {
                yield return null;
            }

            // reverse is read only here, so a change during a spin takes effect on the next spin.
            m_GlobalDir = reverse ? 1 : -1;
        }

        protected override IEnumerator ReadyState()
        {
            if (this.onReady != null) this.onReady.Invoke();
            // The wind-up offset is negated for reverse spins, so it always pulls against the spin
            // direction.
            yield return StartCoroutine(MoveSymbolsRelativeCoroutine(m_GlobalDir == -1 ? m_ReadySpinRelativePosY : m_ReadySpinRelativePosY * -1f, m_ReadySpinDuration, m_ReadySpinCurve));

            m_SpinState = SpinState.StartState;
        }

        protected override IEnumerator StartState()
        {
            if (this.onSpin != null) this.onSpin.Invoke();
            int spinSubIndex = m_IsBonusReel ? 1 : GetSubIndex(SymbolState.SPIN);
            float spinSpeed = CalcSpinSpeed(m_GlobalDir);
            while (m_SpinState == SpinState.StartState)
            {
                if (m_IsStop)
                {
                    m_SpinState = SpinState.SlowdownState;
                }
                else
                {
                    // The speed is in units per second. For example, a speed of -20 and a frame of
                    // 0.016 s move every symbol down 0.32.
                    float speed = spinSpeed * Time.smoothDeltaTime;
                    MoveSymbols(speed);
                    SwapSymbols(m_GlobalDir, SymbolState.SPIN, spinSubIndex);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Keeps spinning until the first recycle after the stop request. At that point it rewrites
        /// the newly entered symbol to the strip position that lands the stop window, then eases
        /// that target symbol onto the base line in a single move.
        /// </summary>
        protected override IEnumerator SlowdownState()
        {
            int normalSubIndex = m_IsBonusReel ? 1 : GetSubIndex(SymbolState.NORMAL);
            m_Reel.SetAllSymbolsState(SymbolState.NORMAL, true, normalSubIndex);

            SetSymbolDim();

            Symbol targetSymbol = null;
            float targetSymbolOriginDist = 0;
            float findTargetSymbolTime = 0.0f;
            int dir = m_GlobalDir;
            float spinSpeed = CalcSpinSpeed(dir);
            int spinSubIndex = m_IsBonusReel ? 1 : GetSubIndex(JALNEDOR.Slot.SymbolState.SPIN);
            while (m_SpinState == SpinState.SlowdownState)
            {
                float dt = Time.smoothDeltaTime;
                if (targetSymbol == null)
                {
                    float speed = spinSpeed * Time.smoothDeltaTime;
                    MoveSymbols(speed);
                    int numSwapped = SwapSymbols(dir, SymbolState.SPIN, spinSubIndex);
                    // A recycle means a fresh symbol just entered at the trailing end. That symbol
                    // becomes the target: the last list entry when moving down, the first when
                    // moving up.
                    if (numSwapped > 0)
                    {
                        int toBelowId = 0;
                        int toAboveId = 0;
                        if (dir == 1)
                        {
                            // For upward spins the strip index points past the visible window,
                            // adding extraSymbolCount - 1 + activeSymbolCount. For downward spins
                            // it backs off extraSymbolCount. A nudge shifts either by
                            // m_NudgeIndex.
                            toAboveId = m_Reel.GetReelStripsStopSymbolIndex() + m_Reel.extraSymbolCount - 1 + m_Reel.activeSymbolCount;
                            toBelowId = 0;
                        }
                        else
                        {
                            toAboveId = m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount;
                            toBelowId = m_Reel.symbolCount - 1;
                        }
                        if (m_IsNudge)
                        {
                            toAboveId += m_NudgeIndex;
                        }

                        m_Reel.JumpReelStrips(toAboveId);
                        targetSymbol = m_Reel.SetSymbolIncludeExtraSymbolsWithReelStripsIndex(toBelowId, m_Reel.GetReelStripsCurrentIndex());
                        // Symbols do not move between this pick and the eased move on the next
                        // frame, so this y is still valid when the distance is computed.
                        targetSymbolOriginDist = CalcDist(targetSymbol.transform.localPosition);

                        if (this.onSlowdownStart != null) this.onSlowdownStart.Invoke();
                    }

                    findTargetSymbolTime += dt;
                }
                else
                {

                    float duration = CalcDurationForForceStop(m_SlowdownSpinDuration);
                    // Time spent searching, plus m_OverTime, comes out of the slowdown budget. A
                    // result of zero or less becomes an almost instant move in
                    // MoveSymbolsRelativeCoroutine.
                    duration -= m_OverTime + findTargetSymbolTime;
                    float dist = 0.0f;
                    if (dir == 1)
                    {
                        // This carries the target to the base line plus an overshoot, which
                        // EndState takes back. For example, a bottom base line of -4, a target at
                        // 5 and an overshoot of 0.5 give a move of -8.5.
                        dist = m_TopBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY;
                    }
                    else
                    {
                        dist = m_BottomBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY;
                    }
                    SetSymbolDim();
                    yield return StartCoroutine(MoveSymbolsRelativeCoroutine(dist, duration, m_SlowdownSpinCurve));

                    m_SpinState = SpinState.EndState;
                    // continue re-tests the loop condition, which is now EndState, so the loop
                    // ends without an extra frame.
                    continue;
                }

                yield return null;
            }

            if (this.onSlowdownEnd != null) this.onSlowdownEnd.Invoke();

            // Only bonus reels are changed here: every symbol, extras included, is set to NORMAL
            // sub-index 1.
            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                if (m_IsBonusReel)
                {
                    m_Reel.GetSymbolIncludeExtraSymbols(i).SetState(SymbolState.NORMAL, 1);
                }
            }
        }


        protected override IEnumerator EndState()
        {
            // Moves back by the overshoot added in SlowdownState.
            float dist = -m_SlowdownSpinRelativePosY;
            yield return StartCoroutine(MoveSymbolsRelativeCoroutine(dist, m_EndSpinDuration, m_EndSpinCurve));

            // The next state is set before onEnd fires and before the visible symbols get
            // SPIN_STOP.
            if (m_IsNudge)
            {
                m_SpinState = SpinState.NudgeState;
            }
            else
            {
                int normalSubIndex = m_IsBonusReel ? 1 : GetSubIndex(SymbolState.NORMAL);
                CorrectSymbols(SymbolState.NORMAL, normalSubIndex);
                ForceUpdateSymbolsPos();
                m_SpinState = SpinState.IdleState;
            }

            if (this.onEnd != null) this.onEnd.Invoke();

            int endSubIndex = m_IsBonusReel ? 1 : GetSubIndex(SymbolState.SPIN_STOP);
            // Only the first activeSymbolCount list entries are set to SPIN_STOP.
            for (int i = 0; i < m_Reel.activeSymbolCount; i++)
            {
                m_Reel.GetSymbol(i).SetState(SymbolState.SPIN_STOP, endSubIndex);
            }
        }

        protected override IEnumerator NudgeState()
        {

            // A negative nudge index moves symbols down and a positive one moves them up. For
            // example, an index of -2 gives two steps of one symbol height down in step mode, or
            // one move of two heights otherwise.
            int nudgeDir = m_NudgeIndex < 0 ? 1 : -1;
            float targetInterval = m_NudgeInterval;
            int nudgeCount = Mathf.Abs(m_NudgeIndex);
            float moveDist = 0;
            if (m_NudgeStepMove)
            {
                moveDist = m_SymbolSize.y;
            }
            else
            {
                moveDist = m_SymbolSize.y * nudgeCount;
                nudgeCount = 1;
            }
            moveDist *= -nudgeDir;
            while (m_SpinState == SpinState.NudgeState)
            {
                // Without m_NudgeImmediately this loop only yields each frame while the state
                // stays NudgeState.
                if (m_NudgeImmediately)
                {
                    for (int i = 0; i < nudgeCount; i++)
                    {
                        float tempInterval = targetInterval;
                        if (tempInterval > 0)
                        {
                            // Each step waits m_NudgeInterval first when that interval is
                            // positive.
                            yield return new WaitForSeconds(targetInterval);
                            tempInterval = 0;
                        }
                        yield return StartCoroutine(MoveSymbolsRelativeCoroutine(moveDist, m_NudgeDuration, m_NudgeCurve));
                    }
                    CorrectSymbols(SymbolState.NORMAL, m_IsBonusReel ? 1 : 0);
                    ForceUpdateSymbolsPos();
                    m_SpinState = SpinState.IdleState;
                }
                yield return null;
            }

        }

        /// <summary>
        /// Moves every symbol by a curve-eased distance. Each frame applies the change in curve(t /
        /// duration) * dist, so the total move is dist times (curve(1) - curve(0)). Time is clamped
        /// so the last frame lands exactly on t = duration. For example, with dist 2, a linear
        /// curve, a duration of 0.5 and frames of 0.1 s, each frame moves 0.4 over five frames.
        /// </summary>
        private IEnumerator MoveSymbolsRelativeCoroutine(float dist, float duration, AnimationCurve curve)
        {
            // A duration of zero or less would divide by zero, so it is replaced and the move then
            // finishes on the first frame.
            if (duration <= 0) duration = 0.00001f;
            float currentTime = 0.0f;
            int normalSubIndex = m_IsBonusReel ? 1 : GetSubIndex(SymbolState.NORMAL);
            while (true)
            {
                float prevMoveDist = curve.Evaluate(currentTime / duration) * dist;
                currentTime += Time.smoothDeltaTime;
                currentTime = Mathf.Clamp(currentTime, 0.0f, duration);
                float currentMoveDist = curve.Evaluate(currentTime / duration) * dist;

                currentMoveDist = currentMoveDist - prevMoveDist;
                for (int i = 0; i < m_Reel.SymbolListCount; i++)
                {
                    Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                    SetPos(symbol, CalcDist(symbol.transform.localPosition) + currentMoveDist);
                }

                // Recycling follows this frame's movement; a zero delta counts as upward.
                int dir = currentMoveDist < 0 ? -1 : 1;
                SwapSymbols(dir, SymbolState.NORMAL, normalSubIndex);
                SetSymbolDim();


                if (currentTime >= duration)
                {
                    break;
                }
                else
                {
                    yield return null;
                }

            }
        }

        // 停止時 normal subSymbol dim
        private void SetSymbolDim()
        {
            // Does nothing on normal reels.
            if (!m_IsBonusReel) return;

            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                symbol.SetState(SymbolState.NORMAL, 1);
            }
        }

        // 檢查位置是否正常
        private bool ValidSymbolPos(Symbol symbol, int dir)
        {
            // Moving up, a symbol stays in place while y is at or below the top swap line. Moving
            // down, it stays while y is at or above the bottom swap line.
            float originDist = CalcDist(symbol.transform.localPosition);
            if (dir == 1)
            {
                return (m_TopSwapLineY >= originDist);
            }
            else
            {
                return (m_BottomSwapLineY <= originDist);
            }
        }

        // 檢查 動態轉置 reel 位置
        private int SwapSymbols(int dir, SymbolState state = SymbolState.NORMAL, int subIndex = 0)
        {
            // Checks the leading symbol (last entry going up, first going down) up to symbolCount
            // times and recycles it while it is past its swap line. The returned count tells
            // SlowdownState that a new symbol has entered; i only limits how many checks run.
            int numSwapped = 0;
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
                    numSwapped = numSwapped + 1;
                    SwapSymbol(dir, state, subIndex);
                }
                else
                {
                    break;
                }
            }
            return numSwapped;
        }

        // 檢查 動態轉置 reel
        private void SwapSymbol(int dir, SymbolState state = SymbolState.NORMAL, int subIndex = 0)
        {
            // Destroys the leading symbol and creates a replacement one size beyond the trailing
            // symbol. The replacement takes the strip entry next to the trailing symbol's index:
            // -1 going up, +1 going down. For example, going down with the trailing symbol at 4
            // and a size of 2, the new symbol sits at 6.
            Symbol onFinalSymbol;
            Symbol onInitialSymbol;
            if (dir == 1)
            {
                onFinalSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                onInitialSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                m_Reel.JumpReelStrips(onInitialSymbol.reelStripsIndex - 1);
            }
            else
            {
                onFinalSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                onInitialSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                m_Reel.JumpReelStrips(onInitialSymbol.reelStripsIndex + 1);
            }

            m_Reel.DestroySymbol(onFinalSymbol);
            Symbol symbol = null;
            symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex(), dir == 1);
            symbol.transform.SetParent(this.transform, false);

            float dist = CalcDist(onInitialSymbol.transform.localPosition) + m_SymbolSize.y * -dir;
            SetPos(symbol, dist);
            symbol.SetState(state, m_IsBonusReel ? 1 : subIndex);

            symbol.transform.SetAsFirstSibling();
        }

        // 動態轉置 reel 制正
        private void CorrectSymbols(SymbolState state = SymbolState.NORMAL, int subIndex = 0)
        {
            // Finds the list position of the symbol whose strip index is the stop index minus
            // extraSymbolCount, wrapped by CalcReelStripsIndex. It then does that many downward
            // recycles, each destroying the first entry. If no symbol matches, the count stays 0
            // and nothing changes.
            int targetIndex = m_Reel.CalcReelStripsIndex(m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount);
            int maxReverseSymbolCount = 0;
            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                if (symbol.reelStripsIndex == targetIndex)
                {
                    maxReverseSymbolCount = i;
                    break;
                }
            }

            for (int i = 0; i < maxReverseSymbolCount; ++i)
            {
                SwapSymbol(-1, state, subIndex);
            }
        }

        private void MoveSymbols(float speed)
        {
            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition) + speed);
            }
        }

        private float GetZ(float ty)
        {
            // Depth rises 0.05 per unit of height, minus the reel offset. For example, y 4 on reel
            // index 2 gives 0.2 - 0.05 = 0.15.
            return (ty * 0.05f) - m_ReelIndexZ;
        }

        protected virtual float CalcSpinSpeed(int dir)
        {
            // The sign of m_SpinSpeed is ignored: the magnitude is used, negative for dir -1 and
            // positive for dir 1. For example, 20 or -20 both give -20 downward and 20 reversed.
            float value = m_SpinSpeed < 0 ? m_SpinSpeed : -m_SpinSpeed;
            if (dir == 1) value *= -1;

            return value;
        }

        private float CalcDurationForForceStop(float duration)
        {
            if (m_IsForceStop)
            {
                // For example, a forceStopSpeed of 2 halves the duration.
                duration /= this.forceStopSpeed;
            }
            return duration;
        }

        /// <summary>
        /// Every move reads positions with CalcDist and writes them with SetPos, so together the
        /// pair defines the spin axis.
        /// </summary>
        protected virtual float CalcDist(Vector3 pos)
        {
            return pos.y;
        }

        protected virtual void SetPos(Symbol symbol, float dist)
        {
            // x is always reset to 0 and z is derived from the height through GetZ.
            symbol.transform.localPosition = new Vector3(0.0f, dist, GetZ(dist));
        }


        public override void ForceUpdateSymbolsPos()
        {
            // Writes each symbol back at its current height, which snaps x to 0 and refreshes z.
            // It walks symbolCount entries rather than SymbolListCount.
            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition));
            }
        }
    }
}
