using System.Collections;
using UnityEngine;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Base of reels whose symbols fall into place instead of scrolling: a spin drops the old
    /// symbols out and lets new ones fall in, and a cascade refills only the cells left by hit
    /// symbols. Subclasses make, move and remove the symbols; this class keeps the lines they
    /// move between and the idle, ready and (unused) nudge states.
    /// </summary>
    public abstract class CascadeVerticalSpin : BaseReelSpin
    {
        [Separator("Cascade")]
        [SerializeField, LabelOverride("Reel Start Delay")]
        protected float m_ReelStartDelay;
        [SerializeField, LabelOverride("Reel Stop Delay")]
        protected float m_ReelStopDelay;
        [SerializeField, LabelOverride("Symbol Slowdown Delay")]
        protected float m_SymbolSlowdownDelay = 0.05f;

        protected float m_TopSwapLineY;
        protected float m_BottomSwapLineY;
        protected float m_BottomBaseLineY;

        public override void Init()
        {
            base.Init();

            // As in Slot11_VerticalSpin: the swap lines are the edges of the whole symbol column,
            // and the bottom base line is the centre of its lowest cell.
            m_TopSwapLineY = m_SymbolSize.y * m_Reel.symbolCount * 0.5f;
            m_BottomSwapLineY = -m_TopSwapLineY;
            m_BottomBaseLineY = m_BottomSwapLineY + m_SymbolSizeHalf.y;

            CreateDefaultSymbols();
        }

        protected abstract void CreateDefaultSymbols();
        protected abstract void CreateNewSymbols();
        protected abstract void RemoveSymbols();
        protected abstract IEnumerator SlowdownSpinCoroutine(float slowdownSpinDuration);
        protected abstract IEnumerator EndSpinCoroutine(float endSpinDuration);

        protected override IEnumerator IdleState()
        {
            onIdle.Invoke();
            m_IsStop = false;
            while (m_SpinState == SpinState.IdleState)
            {
                yield return null;
            }
        }

        protected override IEnumerator ReadyState()
        {
            onReady.Invoke();
            m_SpinState = SpinState.StartState;
            yield break;
        }

        /// <summary>
        /// Falling symbols are never nudged; a nudge request just ends the spin.
        /// </summary>
        protected override IEnumerator NudgeState()
        {
            m_SpinState = SpinState.IdleState;
            yield break;
        }

        protected virtual void SetPos(Symbol symbol, float y)
        {
            symbol.transform.localPosition = new Vector3(0f, y, 0f);
        }
    }
}
