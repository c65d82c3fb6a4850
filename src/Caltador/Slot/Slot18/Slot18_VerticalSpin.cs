/*
 * Drives one vertical slot reel as a chain of coroutine states: idle waits for a spin, ready plays
 * a short wind-up, start scrolls every symbol at a constant speed, slowdown places the stop symbol
 * and eases onto it, and end settles the reel and returns to idle. Symbols move along local y.
 * When the leading symbol passes a swap line it is destroyed and a new one is created at the
 * opposite edge from the neighbouring reel-strip entry. Bonus symbols take their text or image
 * from the slot model's extras and bet during the stopping move, and random values otherwise.
 */
using JALNEDOR.Slot;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Slot.Slot18
{
    public class Slot18_VerticalSpin : BaseReelSpin
    {
        /// <summary>
        /// Grows by 0.025 per reel index and is subtracted in GetZ, so each reel sits at a slightly
        /// different depth.
        /// </summary>
        protected float m_ReelIndexZ;
        /// <summary>
        /// The swap lines are the reel's outer edges, half the total symbol height from the centre.
        /// The base lines lie half a symbol inside them and mark where the edge symbols rest.
        /// </summary>
        protected float m_BottomSwapLineY;
        protected float m_BottomBaseLineY;
        protected float m_TopSwapLineY;
        protected float m_TopBaseLineY;

        /// <summary>
        /// Set to -1 for a normal spin, which has negative speed and moves down, and to 1 when
        /// reverse is set; it is fixed when idle ends.
        /// </summary>
        protected int m_GlobalDir;

        Slot18 m_Slot;
        /// <summary>
        /// Row step used for bonus lookups in SwapSymbol during the stopping move; it is reset to 1
        /// each idle and drops by one per swap.
        /// </summary>
        int bonusCheckCnt = 1;

        public override void Init()
        {
            base.Init();

            // Example: a symbol height of 2 and a symbolCount of 5 give a top swap line of 5, a
            // bottom swap line of -5, a top base of 4 and a bottom base of -4.
            m_TopSwapLineY = m_SymbolSize.y * m_Reel.symbolCount * 0.5f;
            m_BottomSwapLineY = -m_TopSwapLineY;
            m_TopBaseLineY = m_TopSwapLineY - m_SymbolSizeHalf.y;
            m_BottomBaseLineY = m_BottomSwapLineY + m_SymbolSizeHalf.y;
            m_ReelIndexZ = m_Reel.index * 0.025f;

            // Must run after the lines are set, because it stacks symbols from m_BottomBaseLineY.
            CreateDefaultSymbols();
            onSlowdownEnd.AddListener(StopSymbols);
            // The bonus logic reads the spin result, the total bet and BONUS_MULTIPLY_VALUES
            // through m_Slot.
            m_Slot = GetComponentInParent<Slot18>();
            // The extra symbols at list positions 0 and 4 are visible only from ready until end,
            // and are hidden right after init.
            onReady.AddListener(() => SetActiveExtraSymbols(true));
            onEnd.AddListener(() => SetActiveExtraSymbols(false));
            SetActiveExtraSymbols(false);
        }

        private void SetActiveExtraSymbols(bool isOn)
        {
            m_Reel.GetSymbolIncludeExtraSymbols(0).gameObject.SetActive(isOn);
            m_Reel.GetSymbolIncludeExtraSymbols(4).gameObject.SetActive(isOn);
        }

        protected void CreateDefaultSymbols()
        {
            // Each pass creates the symbol at the current strip index, advances the strip and
            // places the symbol one height higher. With the numbers above, the symbols land at -4,
            // -2, 0, 2 and 4.
            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                Symbol temp = null;
                temp = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex());
                m_Reel.NextReelStrips();

                temp.transform.SetParent(transform, false);
                temp.transform.SetAsFirstSibling();
                // Sent with DontRequireReceiver, so symbols without a sorting-order component are
                // skipped silently.
                temp.SendMessage("ResetSortingOrder", SendMessageOptions.DontRequireReceiver);
                SetPos(temp, m_BottomBaseLineY + i * m_SymbolSize.y);
            }
        }

        protected override IEnumerator IdleState()
        {
            // Reset before each spin so that the first stop swap looks up row offset 5.
            bonusCheckCnt = 1;
            onIdle?.Invoke();

            m_IsStop = false;

            while (m_SpinState == SpinState.IdleState)
                yield return null;

            // Chosen once the reel leaves idle, so the whole spin keeps one direction.
            m_GlobalDir = reverse ? 1 : -1;
        }

        protected override IEnumerator ReadyState()
        {
            onReady?.Invoke();

            // The wind-up distance is used as it is for downward spins and negated for reverse
            // spins.
            yield return StartCoroutine(MoveSymbolsRelativeCoroutine((m_GlobalDir == -1 ? m_ReadySpinRelativePosY : m_ReadySpinRelativePosY * -1), m_ReadySpinDuration, m_ReadySpinCurve));

            m_SpinState = SpinState.StartState;
        }

        protected override IEnumerator StartState()
        {
            onSpin?.Invoke();

            // The speed is per second; it is scaled by smoothDeltaTime each frame into a y offset.
            float spinSpeed = CalcSpinSpeed(m_GlobalDir);

            while (m_SpinState == SpinState.StartState)
            {
                // When m_IsStop is set, the state switches to slowdown without yielding, so this
                // loop ends in the same frame.
                if (m_IsStop)
                {
                    m_SpinState = SpinState.SlowdownState;
                }
                else
                {
                    float speed = spinSpeed * Time.smoothDeltaTime;
                    MoveSymbols(speed);
                    SwapSymbols(m_GlobalDir, SymbolState.SPIN);

                    yield return null;
                }
            }
        }

        protected override IEnumerator SlowdownState()
        {
            m_Reel.SetAllSymbolsState(SymbolState.NORMAL);

            Symbol targetSymbol = null;
            float targetSymbolOriginDist = 0f;
            float findTargetSymbolTime = 0f;

            int dir = m_GlobalDir;

            float spinSpeed = CalcSpinSpeed(dir);

            while (m_SpinState == SpinState.SlowdownState)
            {
                float dt = Time.smoothDeltaTime;
                // Phase one keeps spinning at full speed until at least one symbol has been
                // recycled, and then places the stop symbol at the fresh edge.
                if (targetSymbol == null)
                {
                    float speed = spinSpeed * Time.smoothDeltaTime;
                    MoveSymbols(speed);

                    int totalMoveCount = SwapSymbols(dir, SymbolState.SPIN);

                    if (totalMoveCount > 0)
                    {
                        int findIndex = 0;
                        int jumpTargetIndex = 0;
                        if (dir == 1)
                        {
                            // Example: stop index 20, one extra symbol and three active symbols
                            // jump the strip to 23 for an upward spin, which rewrites position 0.
                            // A downward spin jumps to 19 and rewrites the last position.
                            jumpTargetIndex = m_Reel.GetReelStripsStopSymbolIndex() + m_Reel.extraSymbolCount - 1 + m_Reel.activeSymbolCount;
                            findIndex = 0;
                        }
                        else
                        {
                            jumpTargetIndex = m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount;
                            findIndex = m_Reel.symbolCount - 1;
                        }

                        if(m_IsNudge)
                        {
                            // A nudge shifts the target by m_NudgeIndex strip positions.
                            jumpTargetIndex += m_NudgeIndex;
                        }

                        m_Reel.JumpReelStrips(jumpTargetIndex);
                        targetSymbol = m_Reel.SetSymbolIncludeExtraSymbolsWithReelStripsIndex(findIndex, m_Reel.GetReelStripsCurrentIndex());
                        // The target's current y is saved as the start of the easing move; nothing
                        // moves between this frame and phase two.
                        targetSymbolOriginDist = CalcDist(targetSymbol.transform.localPosition);

                        switch (targetSymbol.ID)
                        {
                            case 2048:
                                {
                                    var spinResult = m_Slot.model.spinResult.Value;
                                    List<long> bonusPays = spinResult.extras;
                                    if (bonusPays is null)
                                        break;
                                    else
                                    {
                                        // Example: reel 2 with no extra symbols gives index 12,
                                        // which is read straight from extras; any index outside 0
                                        // to 14 falls back to a random value.
                                        int bonusIndex = m_Reel.index + 10 + m_Reel.extraSymbolCount * 5;
                                        if (bonusIndex < 0 || bonusIndex > 14)
                                        {
                                            // Range(0, 11) returns 0 to 10. Values 0 to 9 pick a
                                            // multiplier for the total bet, and 10, one chance in
                                            // eleven, shows a random image from 0 to 2.
                                            int ballRnd = UnityEngine.Random.Range(0, 11);
                                            if (ballRnd < 10)
                                            {
                                                long bonusPay = (long)m_Slot.model.totalBet.Value * m_Slot.BONUS_MULTIPLY_VALUES[ballRnd];
                                                targetSymbol.SendMessage("OnBonusText", bonusPay, SendMessageOptions.DontRequireReceiver);
                                            }
                                            else
                                            {
                                                targetSymbol.SendMessage("OnBonusImage", UnityEngine.Random.Range(0, 3), SendMessageOptions.DontRequireReceiver);
                                            }
                                        }
                                        else
                                        {
                                            targetSymbol.SendMessage("OnBonusText", bonusPays[m_Reel.index + 10 + m_Reel.extraSymbolCount * 5], SendMessageOptions.DontRequireReceiver);
                                        }
                                    }


                                }
                                break;
                            case 4096:
                                targetSymbol.SendMessage("OnBonusImage", 2, SendMessageOptions.DontRequireReceiver);
                                break;
                            case 8192:
                                targetSymbol.SendMessage("OnBonusImage", 1, SendMessageOptions.DontRequireReceiver);
                                break;
                            case 16384:
                                targetSymbol.SendMessage("OnBonusImage", 0, SendMessageOptions.DontRequireReceiver);
                                break;
                        }
                        onSlowdownStart?.Invoke();
                    }
                    // Time spent before the target is found is later subtracted from the slowdown
                    // duration, so the stop lands on schedule.
                    findTargetSymbolTime += dt;
                }
                else
                {
                    float duration = CalcDurationForForceStop(m_SlowdownSpinDuration);
                    // If the overtime plus the search time exceed the duration, the result is zero
                    // or less. MoveSymbolsRelativeCoroutine then clamps it to a tiny value, so the
                    // reel snaps into place in one frame.
                    duration -= m_OverTime + findTargetSymbolTime;

                    float dist = 0f;
                    if (dir == 1)
                    {
                        // Carries the target from its saved y to the base line, plus an overshoot
                        // of m_SlowdownSpinRelativePosY that EndState removes. Example: a bottom
                        // base of -4, a target at 1.5 and an overshoot of -0.5 give -6.
                        dist = m_TopBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY;
                    }
                    else
                    {
                        dist = m_BottomBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY;
                    }

                    // isStop makes the swaps during this move take bonus values from extras and
                    // bonusCheckCnt.
                    yield return StartCoroutine(MoveSymbolsRelativeCoroutine(dist, duration, m_SlowdownSpinCurve, true));
                    m_SpinState = SpinState.EndState;
                    // continue skips the trailing yield; the loop then exits because the state is
                    // EndState.
                    continue;
                }
                yield return null;
            }

            // Triggers StopSymbols, which Init registered.
            onSlowdownEnd?.Invoke();
        }

        private void StopSymbols()
        {
            // Only the first activeSymbolCount list positions get SPIN_STOP.
            for (int i = 0; i < m_Reel.activeSymbolCount; i++)
            {
                m_Reel.GetSymbol(i).SetState(SymbolState.SPIN_STOP);
            }
        }


        protected override IEnumerator EndState()
        {
            // Reverses the overshoot added in SlowdownState.
            float dist = -m_SlowdownSpinRelativePosY;

            // Not awaited: the bounce-back runs over the following frames, while the lines below
            // correct the symbols and set idle in this same frame.
            StartCoroutine(MoveSymbolsRelativeCoroutine(dist, m_EndSpinDuration, m_EndSpinCurve));
            CorrectSymbols();
            ForceUpdateSymbolsPos();


            m_SpinState = SpinState.IdleState;
            onEnd?.Invoke();

            yield return null;
        }

        protected override IEnumerator NudgeState()
        {
            yield return null;
        }

        /// <summary>
        /// Each frame applies only the difference between curve(t)*dist at the new time and at the
        /// old time. The total move therefore equals dist times (curve(1) - curve(0)) at any frame
        /// rate. Example: dist 10, a linear curve, duration 1 and frames of 0.25 s move 2.5 per
        /// frame.
        /// </summary>
        IEnumerator MoveSymbolsRelativeCoroutine(float dist, float duration, AnimationCurve curve, bool isStop = false)
        {
            // Guards against a zero or negative duration, which would divide by zero; the move
            // then finishes in one frame.
            if (duration <= 0f) duration = 0.00001f;
            float currentTime = 0f;

            while (true)
            {
                float prevMoveDist = curve.Evaluate(currentTime / duration) * dist;

                currentTime += Time.smoothDeltaTime;
                // The clamp makes the last frame land exactly on the end of the curve.
                currentTime = Mathf.Clamp(currentTime, 0f, duration);
                float currentMoveDist = curve.Evaluate(currentTime / duration) * dist;
                currentMoveDist -= prevMoveDist;

                for (int i = 0; i < m_Reel.SymbolListCount; ++i)
                {
                    var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                    SetPos(symbol, CalcDist(symbol.transform.localPosition) + currentMoveDist);
                }

                // The swap direction follows the sign of this frame's move; a move of zero counts
                // as upward.
                int dir = 1;
                if (currentMoveDist < 0) dir = -1;
                SwapSymbols(dir, isStop: isStop);

                if (currentTime >= duration)
                    break;

                yield return null;
            }
        }

        /// <summary>
        /// True while the symbol is still inside the reel: at or below the top swap line for dir 1,
        /// at or above the bottom swap line for dir -1.
        /// </summary>
        private bool ValidSymbolPos(Symbol symbol, int dir)
        {
            float dist = CalcDist(symbol.transform.localPosition);

            if (dir == 1)
            {
                return m_TopSwapLineY >= dist;
            }
            else
            {
                return m_BottomSwapLineY <= dist;
            }
        }

        /// <summary>
        /// Each pass tests the leading-edge symbol, the last in the list for dir 1 or the first for
        /// dir -1, and swaps it if it is outside. It stops at the first symbol still inside and
        /// makes at most symbolCount swaps per call. The returned count lets SlowdownState detect
        /// the first recycle.
        /// </summary>
        private int SwapSymbols(int dir, SymbolState state = SymbolState.NORMAL, bool isStop = false)
        {
            int moveCount = 0;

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

                if (!ValidSymbolPos(symbol, dir))
                {
                    moveCount++;
                    SwapSymbol(dir, state, isStop);
                }
                else
                {
                    break;
                }
            }

            return moveCount;
        }

        /// <summary>
        /// For dir 1 the new symbol takes the strip index one below the symbol at position 0 and is
        /// placed one height below it. For dir -1 it takes the index one above the last symbol and
        /// is placed one height above it. Example: height 2, origin at -4 and dir 1 give a new y of
        /// -6.
        /// </summary>
        private void SwapSymbol(int dir, SymbolState state = SymbolState.NORMAL, bool isStop = false)
        {
            Symbol targetSymbol = null;
            Symbol originSymbol = null;

            if (dir == 1)
            {
                targetSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                originSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                m_Reel.JumpReelStrips(originSymbol.reelStripsIndex - 1);
            }
            else
            {
                targetSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                originSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                m_Reel.JumpReelStrips(originSymbol.reelStripsIndex + 1);
            }

            m_Reel.DestroySymbol(targetSymbol);

            Symbol temp = null;
            temp = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex(), dir == 1);

            temp.transform.SetParent(transform, false);
            temp.transform.SetAsFirstSibling();
            temp.SendMessage("ResetSortingOrder", SendMessageOptions.DontRequireReceiver);
            float dist = CalcDist(originSymbol.transform.localPosition) + m_SymbolSize.y * -dir;
            SetPos(temp, dist);
            temp.SetState(state);
            // During the stopping move, a bonus value comes from extras at reel index + 5 *
            // bonusCheckCnt + 5 * extraSymbolCount. Example: reel 1 with no extra symbols reads 6
            // on the first swap and 1 on the second; the third gives -4, which falls back to
            // random.
            if(isStop)
            {
                switch (temp.ID)
                {
                    case 2048:
                        {
                            var spinResult = m_Slot.model.spinResult.Value;
                            List<long> bonusPays = spinResult.extras;
                            if (bonusPays is null)
                                break;
                            else
                            {
                                int bonusIndex = m_Reel.index + 5 * bonusCheckCnt + m_Reel.extraSymbolCount * 5;
                                if (bonusIndex < 0 || bonusIndex > 14)
                                {
                                    int ballRnd = UnityEngine.Random.Range(0, 11);
                                    if (ballRnd < 10)
                                    {
                                        long bonusPay = (long)m_Slot.model.totalBet.Value * m_Slot.BONUS_MULTIPLY_VALUES[ballRnd];
                                        temp.SendMessage("OnBonusText", bonusPay, SendMessageOptions.DontRequireReceiver);
                                    }
                                    else
                                    {
                                        temp.SendMessage("OnBonusImage", UnityEngine.Random.Range(0, 3), SendMessageOptions.DontRequireReceiver);
                                    }
                                }
                                else
                                {
                                    temp.SendMessage("OnBonusText", bonusPays[m_Reel.index + 5 * bonusCheckCnt + m_Reel.extraSymbolCount * 5], SendMessageOptions.DontRequireReceiver);

                                }
                            }


                        }
                        break;
                    case 4096:
                        temp.SendMessage("OnBonusImage", 2, SendMessageOptions.DontRequireReceiver);
                        break;
                    case 8192:
                        temp.SendMessage("OnBonusImage", 1, SendMessageOptions.DontRequireReceiver);
                        break;
                    case 16384:
                        temp.SendMessage("OnBonusImage", 0, SendMessageOptions.DontRequireReceiver);
                        break;
                }
                // Decrements on every stop swap, whether or not the new symbol is a bonus.
                bonusCheckCnt--;
            }
            else
            {
                // While the reel spins freely, bonus symbols always get random values.
                switch (temp.ID)
                {
                    case 2048:
                        {
                            int ballRnd = UnityEngine.Random.Range(0, 11);
                            if (ballRnd < 10)
                            {
                                long bonusPay = (long)m_Slot.model.totalBet.Value * m_Slot.BONUS_MULTIPLY_VALUES[ballRnd];
                                temp.SendMessage("OnBonusText", bonusPay, SendMessageOptions.DontRequireReceiver);
                            }
                            else
                            {
                                temp.SendMessage("OnBonusImage", UnityEngine.Random.Range(0, 3), SendMessageOptions.DontRequireReceiver);
                            }
                        }
                        break;
                    case 4096:
                        temp.SendMessage("OnBonusImage", 2, SendMessageOptions.DontRequireReceiver);
                        break;
                    case 8192:
                        temp.SendMessage("OnBonusImage", 1, SendMessageOptions.DontRequireReceiver);
                        break;
                    case 16384:
                        temp.SendMessage("OnBonusImage", 0, SendMessageOptions.DontRequireReceiver);
                        break;
                }
            }

        }


        /// <summary>
        /// Finds, among the first symbolCount symbols, the first whose strip index equals the
        /// normalized stop index minus extraSymbolCount. It then makes that many downward swaps. If
        /// the match is at position 0 or not found, nothing changes, and the swaps use isStop
        /// false, so bonus symbols get random values.
        /// </summary>
        private void CorrectSymbols(SymbolState state = SymbolState.NORMAL)
        {
            int checkIndex = m_Reel.CalcReelStripsIndex(m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount);
            int count = 0;

            for (int i = 0; i < m_Reel.symbolCount; i++)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                if (symbol.reelStripsIndex == checkIndex)
                {
                    count = i;
                    break;
                }
            }

            for (int i = 0; i < count; i++)
            {
                SwapSymbol(-1, state);
            }
        }

        /// <summary>
        /// Adds the same y offset to every symbol, extra symbols included; swapping is left to the
        /// caller.
        /// </summary>
        private void MoveSymbols(float speed)
        {
            for (int i = 0; i < m_Reel.SymbolListCount; ++i)
            {
                var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition) + speed);
            }
        }

        /// <summary>
        /// Example: y 2 on reel 1 gives 0.1 - 0.025 = 0.075.
        /// </summary>
        private float GetZ(float ty)
        {
            return ty * 0.05f - m_ReelIndexZ;
        }

        /// <summary>
        /// Forces a negative magnitude, then flips it for dir 1. An m_SpinSpeed of 30 or -30 gives
        /// -30 for dir -1 and 30 for dir 1.
        /// </summary>
        protected virtual float CalcSpinSpeed(int dir)
        {
            float SpinSpeed = m_SpinSpeed < 0 ? m_SpinSpeed : -m_SpinSpeed;
            if (dir == 1)
                SpinSpeed *= -1;

            return SpinSpeed;
        }

        /// <summary>
        /// Example: a forceStopSpeed of 2 cuts a 1 s duration to 0.5 s.
        /// </summary>
        private float CalcDurationForForceStop(float duration)
        {
            if (m_IsForceStop)
            {
                duration /= forceStopSpeed;
            }
            return duration;
        }

        /// <summary>
        /// Axis hook: here the distance is local y, x is always 0 and z follows y through GetZ.
        /// </summary>
        protected virtual float CalcDist(Vector3 pos)
        {
            return pos.y;
        }

        protected virtual void SetPos(Symbol symbol, float dist)
        {
            symbol.transform.localPosition = new Vector3(0, dist, GetZ(dist));
        }

        /// <summary>
        /// Reapplies SetPos to the first symbolCount symbols at their current y, which recomputes
        /// their z.
        /// </summary>
        public override void ForceUpdateSymbolsPos()
        {
            for (int i = 0; i < m_Reel.symbolCount; ++i)
            {
                var symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition));
            }
        }
    }
}
