/*
 * Runs one reel's spin as a coroutine state machine. Init reads the symbol size and active row
 * count from the sibling Reel, registers sub-indices, sets the idle state and starts FSMCoroutine.
 * That coroutine keeps starting the coroutine whose method name matches the current SpinState and
 * waits for it to finish. If a state coroutine returns without changing m_SpinState, the loop
 * starts that same state again. Outside callers only request transitions: StartSpin moves Idle to
 * Ready, StopSpin stores stop, force-stop, delay and nudge options as fields for the state
 * coroutines, and StartNudge releases a deferred nudge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{

    /// <summary>
    /// Unity adds a Reel next to this component when it is added, and Init reads it with
    /// GetComponent.
    /// </summary>
    [RequireComponent(typeof(Reel))]
    [DisallowMultipleComponent]
    public abstract class BaseReelSpin : MonoBehaviour
    {

        #region SLOT SPIN ABOUT

        [Separator("Spin")]
        public float forceStopSpeed = 1.5f;

        [Space(10)]
        [SerializeField, Header("Start")]
        [LabelOverride("Speed")]
        protected float m_SpinSpeed = 5;
        [SerializeField, LabelOverride("Duration")]
        protected float m_SlowdownSpinDuration = .5f;

        [Separator("Nudge")]

        [Space(10)]
        [SerializeField, LabelOverride("Interval")]
        protected float m_NudgeInterval = .1f;
        [SerializeField, LabelOverride("Duration")]
        protected float m_NudgeDuration = .3f;
        [SerializeField, LabelOverride("Step Move")]
        protected bool m_NudgeStepMove = true;

        #endregion

        public bool reverse;

        [Space(10)]
        [SerializeField, Header("Ready")]
        [LabelOverride("Relative Y")]
        protected float m_ReadySpinRelativePosY;
        [SerializeField, LabelOverride("Duration")]
        protected float m_ReadySpinDuration;
        [SerializeField, LabelOverride("Anim Curve")]
        protected AnimationCurve m_ReadySpinCurve;

        [Space(10)]
        [SerializeField, Header("Slowdown")]
        [LabelOverride("Relative Y")]
        protected float m_SlowdownSpinRelativePosY;
        [SerializeField, LabelOverride("Anim Curve")]
        protected AnimationCurve m_SlowdownSpinCurve;

        [Space(10)]
        [SerializeField, Header("End")]
        [LabelOverride("Duration")]
        protected float m_EndSpinDuration;
        [SerializeField, LabelOverride("Anim Curve")]
        protected AnimationCurve m_EndSpinCurve;
        [SerializeField, LabelOverride("Anim Curve")]
        protected AnimationCurve m_NudgeCurve;

        [Separator("Event")]
        public SpinStateEvent onIdle;
        public SpinStateEvent onReady;
        public SpinStateEvent onSpin;
        public SpinStateEvent onSlowdownStart;
        public SpinStateEvent onSlowdownEnd;
        public SpinStateEvent onEnd;
        public SpinStateEvent onNudgeStart;
        public SpinStateEvent onNudgeEnd;
        public SpinEvent onSlowdownReachedStopLine;


        /// <summary>
        /// FSMCoroutine passes this value's name to StartCoroutine as a method name. Every state
        /// that is reached must therefore be spelled exactly like one of the six abstract coroutine
        /// methods.
        /// </summary>
        protected SpinState m_SpinState;
        protected Reel m_Reel;

        /// <summary>
        /// StopSpin sets m_IsStop, m_IsForceStop and m_OverTime only while the state is Start or
        /// Ready. FSMCoroutine clears m_IsForceStop each time the idle state begins.
        /// </summary>
        protected bool m_IsStop;
        protected bool m_IsForceStop;
        protected float m_OverTime;
        protected Vector2 m_SymbolSize;
        protected Vector2 m_SymbolSizeHalf;
        /// <summary>
        /// StopSpin records the nudge settings in any state. A nudge index of 0 means no nudge, and
        /// StartNudge can later switch m_NudgeImmediately on.
        /// </summary>
        protected int m_NudgeIndex;
        protected bool m_NudgeImmediately;
        protected bool m_IsNudge;
        /// <summary>
        /// These handles let OnDisable stop both coroutines. OnEnable checks for a null loop handle
        /// to decide whether to restart it.
        /// </summary>
        private Coroutine m_FSMCoroutine;
        private Coroutine m_StateCoroutine;

        /// <summary>
        /// Holds one sub-index per SymbolState for the five states registered in Init. Any other
        /// state counts as invalid.
        /// </summary>
        private Dictionary<SymbolState, int> m_SubIndexDic;

        /// <summary>
        /// Holds one flag per active symbol row, all true after Init. SetActiveRow changes them.
        /// </summary>
        protected List<bool> m_ActiveRows;

        /// <summary>
        /// Until Init runs, m_SubIndexDic and m_ActiveRows are null, so the sub-index and row
        /// methods would throw.
        /// </summary>
        public virtual void Init()
        {
            m_SubIndexDic = new Dictionary<SymbolState, int>();
			
            m_SubIndexDic.Add(SymbolState.NORMAL, 0);
            m_SubIndexDic.Add(SymbolState.SPIN, 0);
            m_SubIndexDic.Add(SymbolState.SPIN_STOP, 0);
            m_SubIndexDic.Add(SymbolState.APPEAR, 0);
            m_SubIndexDic.Add(SymbolState.NOT_APPEAR, 0);

            m_Reel = GetComponent<Reel>();
            m_SymbolSize = m_Reel.symbolSize;
            m_SymbolSizeHalf = m_SymbolSize * .5f;

            m_ActiveRows = new List<bool>();
            for (var i = 0; i < m_Reel.activeSymbolCount; i++)
            {
                m_ActiveRows.Add(true);
            }

            m_SpinState = SpinState.IdleState;
            m_FSMCoroutine = StartCoroutine("FSMCoroutine");
        }

        private void OnEnable()
        {
            // m_Reel is set only by Init, so an enable before Init does not start the loop. After
            // a disable, the loop resumes from the current m_SpinState, which is not reset.
            if ((m_FSMCoroutine == null) && (m_Reel != null))
            {
                m_FSMCoroutine = StartCoroutine("FSMCoroutine");
            }
        }

        private void OnDisable()
        {
            if (m_FSMCoroutine != null)
            {
                StopCoroutine(m_FSMCoroutine);
                m_FSMCoroutine = null;
            }
            if (m_StateCoroutine != null)
            {
                StopCoroutine(m_StateCoroutine);
                m_StateCoroutine = null;
            }
        }

        public virtual void StartSpin()
        {
            // StartSpin is ignored in every state except idle.
            if (m_SpinState == SpinState.IdleState)
                m_SpinState = SpinState.ReadyState;
        }

        /// <summary>
        /// 릴을 멈춘다.
        /// </summary>
        /// <param name="forceStop">강제 멈춤 옵션 (timeScale 1인 경우 true) </param>
        /// <param name="overTime">stop 트리거부터 실제 reel이 정지하는 순간까지의 딜레이</param>
        public virtual void StopSpin(bool forceStop = false, float overTime = 0f)
        {
            // Passing nudgeIndex 0 clears any nudge requested earlier.
            StopSpin(0, false, forceStop, overTime);
        }

        /// <summary>
        /// 릴을 멈춘다.
        /// </summary>
        /// <param name="nudgeIndex">스탑후에 넛지 효과를 줄것인지(1이상) 아닌지(0)</param>
        /// <param name="nudgeImmediately">nudge effect를 즉시 실행할 것인지 스탑라인에 도달했을때 효과를 줄 것인지</param>
        /// <param name="forceStop">강제 멈춤 옵션 (timeScale 1인 경우 true) </param>
        /// <param name="overTime">stop 트리거 부터 실제 reel이 정지하는 순간까지의 딜레이</param>
        public virtual void StopSpin(int nudgeIndex, bool nudgeImmediately = false, bool forceStop = false, float overTime = 0f)
        {
            // The nudge fields are written even when the stop itself is ignored. For example,
            // StopSpin(2) during Slowdown stores index 2 but leaves m_IsStop unchanged.
            m_IsNudge = (nudgeIndex != 0);
            m_NudgeImmediately = nudgeImmediately;

            m_NudgeIndex = nudgeIndex;

            if (m_SpinState == SpinState.StartState || m_SpinState == SpinState.ReadyState)
            {
                m_OverTime = overTime;
                m_IsForceStop = forceStop;
                m_IsStop = true;
            }
        }

        public virtual void StartNudge()
        {
            // StartNudge acts only in NudgeState, and only when a nudge was requested without the
            // immediate option. It turns that deferred nudge into an immediate one.
            if (!m_IsNudge || m_NudgeImmediately || m_SpinState != SpinState.NudgeState)
                return;

            m_NudgeImmediately = true;
        }

        public virtual bool isSpin
        {
            // Every state except idle counts as spinning, including End and Nudge.
            get { return m_SpinState != SpinState.IdleState; }
        }

        public SpinState currentState
        {
            get { return m_SpinState; }
        }

        public bool isForceStop
        {
            get { return m_IsForceStop; }
        }

        /// <summary>
        /// 강제 포지션 위치조정
        /// </summary>
        public virtual void ForceUpdateSymbolsPos()
        {
        }

        private IEnumerator FSMCoroutine()
        {
            while (true)
            {
                var nextStateName = m_SpinState.ToString();

                if (m_SpinState == SpinState.IdleState)
                {
                    // The flag stays true through the remaining states of a forced stop, so
                    // isForceStop reports it until the reel is idle again.
                    m_IsForceStop = false;
                }

                m_StateCoroutine = StartCoroutine(nextStateName);
                // Yielding the nested coroutine suspends the loop until that state's coroutine
                // completes.
                yield return m_StateCoroutine;
            }
        }

        public void SetSubIndex(SymbolState targetState, int subIndex)
        {
            if (IsValidSymbolState(targetState))
            {
                m_SubIndexDic[targetState] = subIndex;
            }
        }

        public int GetSubIndex(SymbolState targetState)
        {
            if (IsValidSymbolState(targetState))
                return m_SubIndexDic[targetState];
            else
                return -1;
        }

        public bool IsValidSymbolState(SymbolState state)
        {
            return m_SubIndexDic.ContainsKey(state);
        }

        public void SetActiveRow(int rowIndex, bool value)
        {
            // An out-of-range row index is ignored.
            if (m_ActiveRows.Count <= rowIndex || rowIndex < 0)
                return;

            m_ActiveRows[rowIndex] = value;
        }

        protected abstract IEnumerator IdleState();
        protected abstract IEnumerator ReadyState();
        protected abstract IEnumerator StartState();
        protected abstract IEnumerator SlowdownState();
        protected abstract IEnumerator EndState();
        protected abstract IEnumerator NudgeState();

        /// <summary>
        /// These are serializable UnityEvent subclasses, so the event fields above appear in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public class SpinStateEvent : UnityEngine.Events.UnityEvent
        {
        }

        [System.Serializable]
        public class SpinEvent : UnityEngine.Events.UnityEvent
        {
        }
    }
}
