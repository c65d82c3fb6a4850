/*
 * Animates one reel's vertical spin as a chain of coroutine states: Idle, Ready, Start, Slowdown,
 * End, and optionally Nudge, each moving on by setting m_SpinState. Symbols move along local Y.
 * Whenever the leading symbol crosses a swap line, it is destroyed and a new one is built from the
 * next reel-strip index past the opposite end, so the column scrolls through the strip without
 * end. Slowdown puts the stop symbol into the freshly entered slot and eases it onto a base line.
 * Init must run first because it computes the lines every move uses. The expand display's flags
 * decide whether new symbols are hidden, scaled or offset.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot17
{
    public class Slot17_VerticalSpin : BaseReelSpin
    {
        /// <summary>
        /// Found on a parent in Awake; SlowdownState asks it which cells hold a shifted wild so
        /// those cells are hidden after the stop.
        /// </summary>
        private Slot17 m_Slot;
        /// <summary>
        /// Taken from the same GameObject in Start, so it is null before Start runs; SlowdownState
        /// and SwapSymbol read its expanding flag, column, scale and type table for every recycled
        /// symbol.
        /// </summary>
        private Slot17_SymbolExpDisplay m_ExpandDisplay;
        /// <summary>
        /// Cleared in ReadyState and set once SlowdownState has placed the target; after that,
        /// SwapSymbol takes expanding types by reel-strip index instead of the scale-multiple rule.
        /// </summary>
        private bool m_TargetSelected;

        /// <summary>
        /// Depth offset of 0.025 per reel index, subtracted from every symbol's Z in GetZ; reel 2
        /// gets 0.05.
        /// </summary>
        protected float m_ReelIndexZ;

        /// <summary>
        /// A symbol past a swap line is recycled; the base lines sit half a symbol inside them and
        /// are where the target symbol comes to rest.
        /// </summary>
        protected float m_BottomSwapLineY;
        protected float m_BottomBaseLineY;

        protected float m_TopSwapLineY;
        protected float m_TopBaseLineY;

        /// <summary>
        /// Set when IdleState ends: -1 for a normal spin, which CalcSpinSpeed turns into downward
        /// movement, and 1 when reverse is on.
        /// </summary>
        protected int m_GlobalDir;

        /// <summary>
        /// Used only when it holds at least SymbolListCount entries; it is read backwards, so its
        /// last entry lands on list index 0.
        /// </summary>
        [SerializeField] private List<int> startSymbolIndex;
        /// <summary>
        /// Both arrays are indexed by m_Swap_scale - 2, so with two entries only scales 2 and 3 are
        /// in range.
        /// </summary>
        [SerializeField] private float[] diffX = new float[2] { 1.42f, 1.94f };
        [SerializeField] private float[] diffY = new float[2] { 0.99f, 1.4f };

        private void Awake()
        {
            m_Slot = GetComponentInParent<Slot17>();
        }

        private void Start()
        {
            m_ExpandDisplay = GetComponent<Slot17_SymbolExpDisplay>();
        }

        public override void Init()
        {
            base.Init();

            // Example: 5 symbols of height 2 give a top swap line of 5, a bottom swap line of -5,
            // and base lines at 4 and -4.
            m_TopSwapLineY = m_SymbolSize.y * m_Reel.symbolCount * 0.5f;
            m_BottomSwapLineY = -m_TopSwapLineY;
            m_TopBaseLineY = m_TopSwapLineY - m_SymbolSizeHalf.y;
            m_BottomBaseLineY = m_BottomSwapLineY + m_SymbolSizeHalf.y;

            m_ReelIndexZ = m_Reel.index * 0.025f;
            // Needs the base lines computed above, since the starting symbols are stacked from the
            // bottom base line.
            CreateDefaultSymbols();
        }

        protected void CreateDefaultSymbols()
        {
            //생성가능한 심볼 수 만큼 일단 만들었다가 심볼의 위치를 바꾸어 사용한다
            for (int i = 0; i < m_Reel.symbolCount; i++)
            {
                Symbol symbol = null;

                // Consecutive strip positions, advanced once per symbol, fill the column from the
                // bottom up.
                symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex());
                m_Reel.NextReelStrips();

                symbol.SetState(SymbolState.NOT_APPEAR);
                symbol.transform.SetParent(this.transform, false);
                symbol.transform.SetAsFirstSibling();

                // Rows sit one symbol height apart starting on the bottom base line; with height 2
                // and base -4 they land at -4, -2, 0, 2, 4.
                float dist = m_BottomBaseLineY + i * m_SymbolSize.y;
                SetPos(symbol, dist);

            }

            //v2.14 change
            //위치 따로 조정
            if (startSymbolIndex.Count < m_Reel.SymbolListCount)
                return;

            // Counting down means list index 0 gets the last configured entry and each higher slot
            // takes the entry before it.
            int idx = startSymbolIndex.Count - 1;

            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                Symbol symbol = m_Reel.SetSymbol(i, startSymbolIndex[idx]);
                symbol.SetState(SymbolState.NOT_APPEAR);
                symbol.transform.SetAsFirstSibling();
                idx--;
            }
        }

        /// <summary>
        /// Notifies listeners and clears the stop request from the last spin, then polls each frame
        /// until another caller moves m_SpinState on; the direction is fixed only at that moment.
        /// </summary>
        protected override System.Collections.IEnumerator IdleState()
        {
            if (onIdle != null)
                onIdle.Invoke();

            m_IsStop = false;

            while (m_SpinState == SpinState.IdleState)
                yield return null;

            m_GlobalDir = reverse ? 1 : -1;
        }

        protected override System.Collections.IEnumerator ReadyState()
        {
            m_TargetSelected = false;

            if (onReady != null)
                onReady.Invoke();

            // The ready wind-up distance is mirrored when the reel runs in reverse.
            var distY = (m_GlobalDir == -1) ?
                m_ReadySpinRelativePosY : m_ReadySpinRelativePosY * -1f;

            yield return StartCoroutine(MoveSymbolsRelativeCoroutine(distY, m_ReadySpinDuration, m_ReadySpinCurve));

            m_SpinState = SpinState.StartState;
        }

        /// <summary>
        /// Spins at constant speed, recycling symbols in SPIN state, until m_IsStop is set; it then
        /// switches to SlowdownState without yielding, so slowdown starts in the same frame.
        /// </summary>
        protected override System.Collections.IEnumerator StartState()
        {
            if (onSpin != null)
                onSpin.Invoke();

            float spinSpeed = CalcSpinSpeed(m_GlobalDir);

            while (m_SpinState == SpinState.StartState)
            {
                if (m_IsStop)
                    m_SpinState = SpinState.SlowdownState;
                else
                {
                    // Speed is per second; for example, -20 × 0.016 s moves every symbol down 0.32
                    // this frame.
                    float speed = spinSpeed * Time.smoothDeltaTime;
                    MoveSymbols(speed);

                    SwapSymbols(m_GlobalDir, SymbolState.SPIN);

                    yield return null;
                }
            }
        }

        /// <summary>
        /// Works in two phases. It keeps spinning until the first recycle and places the stop
        /// symbol in the newly created edge slot. It then eases the column so that symbol lands on
        /// the far base line plus an overshoot of m_SlowdownSpinRelativePosY, which EndState
        /// removes. Finally it sets the stop state of each cell.
        /// </summary>
        protected override System.Collections.IEnumerator SlowdownState()
        {
            // States are reset only when no expansion is running, so an expansion leaves the
            // current states in place.
            if (!m_ExpandDisplay.m_Expanding)
                m_Reel.SetAllSymbolsState(SymbolState.NORMAL);

            Symbol targetSymbol = null;
            float targetSymbolOriginDist = 0f;
            float findTargetSymbolTime = 0f;

            int dir = m_GlobalDir;

            float spinSpeed = CalcSpinSpeed(dir);

            while (m_SpinState == SpinState.SlowdownState)
            {
                // Captured before the branch so the search time is added even on the frame the
                // target is placed.
                var smoothDeltaTime = Time.smoothDeltaTime;
                if (targetSymbol == null)
                {
                    float speed = spinSpeed * Time.smoothDeltaTime;
                    MoveSymbols(speed);
                    int swapCount = SwapSymbols(dir, SymbolState.SPIN);

                    // The target is placed only on a frame that recycled at least one symbol, so a
                    // freshly created edge slot is the one rewritten.
                    if (swapCount > 0)
                    {
                        int symbolIndex = 0;
                        int listIndex = 0;

                        // Moving up, the target goes into the bottom slot (list 0) with the top
                        // row's strip index; moving down, it goes into the top slot with the
                        // lowest row's index. Example: stop 10, one extra row, three active rows:
                        // up gives 13, down gives 9. The ±1 steps in SwapSymbol then fill the
                        // rest, so either way the column reads 9 to 13 from the bottom.
                        if (dir == 1)
                        {
                            symbolIndex = m_Reel.GetReelStripsStopSymbolIndex() +
                                m_Reel.extraSymbolCount - 1 + m_Reel.activeSymbolCount;
                            listIndex = 0;
                        }
                        else
                        {
                            symbolIndex = m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount;
                            listIndex = m_Reel.symbolCount - 1;
                        }

                        //v2.6 nudge적용
                        if (m_IsNudge)
                            symbolIndex += m_NudgeIndex;

                        // With a nudge the stop lands m_NudgeIndex strip positions off, and
                        // NudgeState later moves the column by that many rows.
                        m_Reel.JumpReelStrips(symbolIndex);
                        targetSymbol = m_Reel.SetSymbolIncludeExtraSymbolsWithReelStripsIndex(
                            listIndex, m_Reel.GetReelStripsCurrentIndex());

                        // Read on the next pass; nothing moves in between, because the loop yields
                        // once and then takes the else branch.
                        targetSymbolOriginDist = CalcDist(targetSymbol.transform.localPosition);

                        m_TargetSelected = true;

                        // During an expansion the target is hidden unless this reel is the swap
                        // column and entry 0 of the type table has bit value 1; in that case it is
                        // scaled up and offset. Either way it receives that entry's type.
                        if (m_ExpandDisplay.m_Expanding == true)
                        {
                            if (m_ExpandDisplay.m_Swap_col != m_Reel.index)
                            {
                                targetSymbol.SetState(SymbolState.NOT_APPEAR);
                            }
                            else
                            {
                                if ((m_ExpandDisplay.m_ExpandingType[0] & 1) > 0)
                                {
                                    SymbolScaleUp(targetSymbol);
                                    MoveExpandingPosition(targetSymbol as Slot17_Symbol, 0);
                                }
                                else
                                {
                                    targetSymbol.SetState(SymbolState.NOT_APPEAR);
                                }
                            }

                            ((Slot17_Symbol)targetSymbol).SetExpandingType(m_ExpandDisplay.m_ExpandingType[0]);
                        }

                        if (onSlowdownStart != null)
                            onSlowdownStart.Invoke();
                    }

                    findTargetSymbolTime += smoothDeltaTime;
                }
                else
                {
                    // Remaining time is the slowdown duration, divided by forceStopSpeed on a
                    // forced stop, minus overtime and search time. Example: 0.5 s, speed 2, 0.05 s
                    // overtime and 0.1 s search leave 0.1 s. A non-positive result makes the move
                    // finish in one frame.
                    float duration = m_SlowdownSpinDuration;
                    duration = CalcDurationForForceStop(duration);
                    duration -= (m_OverTime + findTargetSymbolTime);

                    float dist = 0f;

                    // Brings the target from its recorded Y to the far base line plus the
                    // overshoot. Example moving down: base -4, target at 5 and overshoot 0.3 give
                    // -8.7, leaving the target at -3.7 for EndState to pull to -4.
                    if (dir == 1)
                    {
                        dist = m_TopBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY;
                    }
                    else
                    {
                        dist = m_BottomBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY;
                    }

                    yield return StartCoroutine(MoveSymbolsRelativeCoroutine(
                        dist, duration, m_SlowdownSpinCurve));

                    // continue re-tests the loop condition, now false, and skips the frame yield.
                    m_SpinState = SpinState.EndState;

                    continue;
                }

                yield return null;
            }

            if (onSlowdownEnd != null)
                onSlowdownEnd.Invoke();

            //v2.17.2
            //wild shift 정보 체크해서 wild가 있다면, not appear로 보이도록
            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                if (m_Slot.CheckWildShiftPos(m_Reel.index, i))
                    m_Reel.GetSymbol(i).SetState(SymbolState.NOT_APPEAR);
                else
                    m_Reel.GetSymbol(i).SetState(SymbolState.SPIN_STOP);
            }
        }

        /// <summary>
        /// Pulls back the slowdown overshoot, then hands over to NudgeState, or with no nudge snaps
        /// positions and returns to idle; onEnd fires after the next state is set.
        /// </summary>
        protected override System.Collections.IEnumerator EndState()
        {
            var distY = -m_SlowdownSpinRelativePosY;

            yield return StartCoroutine(MoveSymbolsRelativeCoroutine(distY, m_EndSpinDuration, m_EndSpinCurve));

            if (m_IsNudge)
            {
                m_SpinState = SpinState.NudgeState;
            }
            else
            {
                ForceUpdateSymbolsPos();
                m_SpinState = SpinState.IdleState;
            }

            if (onEnd != null)
                onEnd.Invoke();
        }

        /// <summary>
        /// A positive m_NudgeIndex moves the column up and a negative one moves it down, by
        /// |m_NudgeIndex| symbol heights, either one row per step or in a single move. Example:
        /// index 2 in step mode makes two moves of +height; otherwise it makes one move of +2
        /// heights.
        /// </summary>
        protected override System.Collections.IEnumerator NudgeState()
        {
            int dir = m_NudgeIndex < 0 ? 1 : -1;

            float targetInterval = m_NudgeInterval;
            int nudgeCount = Mathf.Abs(m_NudgeIndex);

            float moveDist;
            if (m_NudgeStepMove)
                moveDist = m_SymbolSize.y;
            else
            {
                moveDist = m_SymbolSize.y * nudgeCount;
                nudgeCount = 1;
            }

            moveDist *= -dir;

            while (m_SpinState == SpinState.NudgeState)
            {
                // Acts only when m_NudgeImmediately is set; otherwise it yields each frame until
                // m_SpinState is changed elsewhere.
                if (m_NudgeImmediately)
                {
                    for (int i = 0; i < nudgeCount; i++)
                    {
                        // tempInterval is reset from targetInterval on every pass, so a positive
                        // interval is waited before every step, including the first.
                        float tempInterval = targetInterval;

                        if (tempInterval > 0f)
                        {
                            yield return new WaitForSeconds(targetInterval);
                            tempInterval = 0f;
                        }

                        yield return StartCoroutine(MoveSymbolsRelativeCoroutine(moveDist, m_NudgeDuration, m_NudgeCurve));
                    }

                    // CorrectSymbols realigns the list to the stop index before positions are
                    // snapped and the reel goes idle.
                    CorrectSymbols();
                    ForceUpdateSymbolsPos();
                    m_SpinState = SpinState.IdleState;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Applies each frame only the difference between the curve values before and after that
        /// frame, so the total move is dist × (curve(1) - curve(0)). Example: a linear 0→1 curve,
        /// dist -2, 0.5 s duration and 0.1 s frames give -0.4 per frame for five frames.
        /// </summary>
        private System.Collections.IEnumerator MoveSymbolsRelativeCoroutine(float dist, float duration, AnimationCurve curve)
        {
            // A zero or negative duration becomes tiny, so the first frame clamps to the end and
            // the whole move is applied at once.
            if (duration <= 0) duration = 0.00001f;

            float currentTime = 0f;

            while (true)
            {
                float prevMoveDist = curve.Evaluate(currentTime / duration) * dist;

                currentTime += Time.smoothDeltaTime;
                // Clamping makes the last step land exactly on curve(1).
                currentTime = Mathf.Clamp(currentTime, 0f, duration);

                float currentMoveDist = curve.Evaluate(currentTime / duration) * dist;
                currentMoveDist -= prevMoveDist;

                for (int i = 0; i < m_Reel.SymbolListCount; i++)
                {
                    Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                    SetPos(symbol, CalcDist(symbol.transform.localPosition) + currentMoveDist);
                }

                // Recycling follows the sign of this frame's step; a zero step counts as upward.
                int dir = (currentMoveDist < 0f) ? -1 : 1;
                SwapSymbols(dir, SymbolState.NORMAL);

                if (currentTime >= duration)
                    yield break;

                yield return null;
            }
        }

        /// <summary>
        /// A symbol exactly on the swap line still counts as in place; dir 1 checks the top line,
        /// and any other value checks the bottom line.
        /// </summary>
        private bool ValidSymbolPos(Symbol symbol, int dir)
        {
            float dist = CalcDist(symbol.transform.localPosition);

            if (dir == 1)
                return (m_TopSwapLineY >= dist);
            else
                return (m_BottomSwapLineY <= dist);
        }

        /// <summary>
        /// Repeatedly checks the leading symbol (last in the list when moving up, first when moving
        /// down) and recycles it while it is past its swap line. This happens up to symbolCount
        /// times per call, so one large step can recycle a whole column in one frame. Returns how
        /// many symbols were recycled.
        /// </summary>
        private int SwapSymbols(int dir, SymbolState state = SymbolState.NORMAL)
        {
            int swapCount = 0;

            for (var i = 0; i < m_Reel.symbolCount; i++)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);

                if (dir == 1)
                {
                    symbol = m_Reel.GetSymbolIncludeExtraSymbols(
                        m_Reel.SymbolListCount - 1);
                }
                else
                {
                    symbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
                }

                if (!ValidSymbolPos(symbol, dir))
                {
                    swapCount++;
                    SwapSymbol(dir, state);
                }
                else
                    break;
            }

            return swapCount;
        }

        /// <summary>
        /// Removes the leading symbol and creates one past the trailing symbol, one strip index and
        /// one symbol height further on. Example moving down with height 2: list 0 at -5.1 is
        /// removed, and the top symbol at 2.9 with strip 12 is followed by strip 13 at 4.9.
        /// </summary>
        private void SwapSymbol(int dir, SymbolState state = SymbolState.NORMAL)
        {
            Symbol first;
            Symbol last;

            if (dir == 1)
            {
                first = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
                last = m_Reel.GetSymbolIncludeExtraSymbols(0);

                m_Reel.JumpReelStrips(last.reelStripsIndex - 1);
            }
            else
            {
                first = m_Reel.GetSymbolIncludeExtraSymbols(0);
                last = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);

                m_Reel.JumpReelStrips(last.reelStripsIndex + 1);
            }

            m_Reel.DestroySymbol(first);

            Symbol symbol = null;
            symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex(), dir == 1);

            symbol.transform.SetParent(this.transform, false);
            symbol.transform.SetAsFirstSibling();

            //심볼을 리스트 인덱스 0 또는 리스트 max에 복사했으므로
            //크기를 초기화 시키자.
            ((Slot17_Symbol)first).ResizeSymbol(0);

            float lastSymbolPosY = CalcDist(last.transform.localPosition);
            float dist = lastSymbolPosY + (m_SymbolSize.y * -dir);
            SetPos(symbol, dist);

            // Off the swap column, every new symbol is hidden and, once the target is set, marked
            // type 2. On the swap column after the target, the type-table entry for the new strip
            // index decides between scaled-and-offset and hidden, so the table needs an entry for
            // each strip index. Before the target, only strip indices divisible by m_Swap_scale
            // are shown, scaled and offset in x only; with scale 3, strips 0, 3 and 6 appear.
            if (m_ExpandDisplay.m_Expanding == true)
            {
                if (m_ExpandDisplay.m_Swap_col != m_Reel.index)
                {
                    symbol.SetState(SymbolState.NOT_APPEAR);

                    if (m_TargetSelected)
                    {
                        //v2.2 2-다른 심볼 다 날려준다.
                        ((Slot17_Symbol)symbol).SetExpandingType(2);
                    }
                }
                else if (m_TargetSelected)
                {
                    int idx = m_Reel.GetReelStripsCurrentIndex();

                    if ((m_ExpandDisplay.m_ExpandingType[idx] & 1) > 0)
                    {
                        SymbolScaleUp(symbol);
                        symbol.SetState(state);
                        MoveExpandingPosition(symbol as Slot17_Symbol, idx);
                    }
                    else
                    {
                        symbol.SetState(SymbolState.NOT_APPEAR);
                    }

                    ((Slot17_Symbol)symbol).SetExpandingType(m_ExpandDisplay.m_ExpandingType[idx]);
                }
                else
                {
                    //v2.16.1 1,2번째 사이 빈 공간 없애기 위해
                    //확장 배수의 배수 인덱스만 인정
                    if (m_Reel.GetReelStripsCurrentIndex() % m_ExpandDisplay.m_Swap_scale != 0)
                    {
                        symbol.SetState(SymbolState.NOT_APPEAR);
                    }
                    else
                    {
                        SymbolScaleUp(symbol);
                        symbol.SetState(state, 1);
                        MoveExpandingPosition(symbol as Slot17_Symbol);
                    }
                }
            }
            else
            {
                symbol.SetState(state);
            }
        }

        /// <summary>
        /// Finds the list slot holding strip index stop - extraSymbolCount, wrapped by
        /// CalcReelStripsIndex, and recycles downward that many times so the slot becomes list
        /// index 0. Example: a match at slot 2 gives two SwapSymbol(-1) calls. With no match, index
        /// stays 0 and nothing changes.
        /// </summary>
        private void CorrectSymbols(SymbolState state = SymbolState.NORMAL)
        {
            int macro = m_Reel.CalcReelStripsIndex(
                m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount);

            int index = 0;
            for (int i = 0; i < m_Reel.symbolCount; i++)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);

                if (symbol.reelStripsIndex == macro)
                {
                    index = i;
                    break;
                }
            }

            for (int i = 0; i < index; i++)
            {
                SwapSymbol(-1, state);
            }
        }

        /// <summary>
        /// speed is already a per-frame distance; it is added to every symbol's Y, and SetPos
        /// recomputes Z.
        /// </summary>
        private void MoveSymbols(float speed)
        {
            for (int i = 0; i < m_Reel.SymbolListCount; i++)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition) + speed);
            }
        }

        /// <summary>
        /// Z rises with height and falls with reel index: Y 4 on reel 2 gives 0.2 - 0.05 = 0.15.
        /// </summary>
        private float GetZ(float ty)
        {
            return ty * 0.05f - m_ReelIndexZ;
        }

        #region override functions

        /// <summary>
        /// Forces the magnitude negative whatever the sign of m_SpinSpeed, then flips it for dir 1.
        /// Example: m_SpinSpeed 20 or -20 gives -20 for dir -1 and 20 for dir 1.
        /// </summary>
        protected virtual float CalcSpinSpeed(int dir)
        {
            float speed = m_SpinSpeed < 0f ? m_SpinSpeed : -m_SpinSpeed;

            if (dir == 1)
                speed *= -1f;

            return speed;
        }

        /// <summary>
        /// On a forced stop the duration is divided by forceStopSpeed; a speed of 2 halves it.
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
        /// Moves read position through CalcDist and write it through SetPos, so an override must
        /// change both together; SetPos also pins X to 0.
        /// </summary>
        protected virtual float CalcDist(Vector3 pos)
        {
            return pos.y;
        }

        protected virtual void SetPos(Symbol symbol, float dist)
        {
            symbol.transform.localPosition = new Vector3(0, dist, GetZ(dist));
        }

        #endregion

        /// <summary>
        /// Rewrites each position through SetPos with its current Y, which resets X to 0 and
        /// recomputes Z.
        /// </summary>
        public override void ForceUpdateSymbolsPos()
        {
            for (int i = 0; i < m_Reel.symbolCount; i++)
            {
                Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
                SetPos(symbol, CalcDist(symbol.transform.localPosition));
            }
        }

        /// <summary>
        /// Without a position the offset is (diffX, 0). With a position, Y is diffY upward when
        /// that type-table entry has bit value 4 and downward otherwise. Example at scale 2: type 5
        /// gives (1.42, 0.99) and type 1 gives (1.42, -0.99).
        /// </summary>
        private void MoveExpandingPosition(Slot17_Symbol symbol, int position = -1)
        {
            int mark = 1;
            if (position < 0)
            {
                mark = 1;
            }
            else
            {
                if ((m_ExpandDisplay.m_ExpandingType[position] & 4) > 0)
                {
                    mark = 1;
                }
                else
                {
                    mark = -1;
                }
            }

            Vector2 newPos;
            if (position >= 0)
            {
                newPos = new Vector2(diffX[m_ExpandDisplay.m_Swap_scale - 2], mark * diffY[m_ExpandDisplay.m_Swap_scale - 2]);
            }
            else
            {
                //v2.17 이 경우는 카운팅 랜덤 배치와 같은 경우이므로, x축 1/2만 보정해주고 y는 따로...
                newPos = new Vector2(diffX[m_ExpandDisplay.m_Swap_scale - 2], 0);
            }

            symbol.SetNewPosition(newPos);
        }

        /// <summary>
        /// Passes ExpandEffectScale - 1 to ResizeSymbol; SwapSymbol passes 0 when a symbol is
        /// removed.
        /// </summary>
        private void SymbolScaleUp(Symbol targetSymbol)
        {
            ((Slot17_Symbol)targetSymbol).ResizeSymbol(m_ExpandDisplay.ExpandEffectScale - 1);
        }
    }
}
