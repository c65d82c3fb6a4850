using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    [DisallowMultipleComponent]
    public class Symbol : MonoBehaviour
    {
        private int m_ID;

        private Transform m_Tr;

        private SymbolState m_State;
        private SymbolState m_FixedState;

        public bool autoRemoveOverwriteStateOnReset;

        private int m_ReelIndex;
        private int m_SymbolValue;

        private List<OverwriteStateInfo> m_OverwriteStateList;

        private void Awake()
        {
            m_OverwriteStateList = new List<OverwriteStateInfo>();
            m_Tr = GetComponent<Transform>();
            // Awake fills the overwrite list, so SetState and Reset must not run before it.
            symbolStateDisplay = GetComponent<SymbolStateDisplay>();
        }

        /// <summary>
        /// SlotDataContainer에서 인식하고 적용되기 위해 필요한 초기화 함수.
        /// </summary>
        public void Init(SlotDataSymbolInfo info)
        {
            m_ID = info.id;
            scatter = info.scatter;
            wild = info.wild;
            multiply = info.multiply;
            jackpot = info.jackpot;
            extra = info.extra;
            blank = info.blank;

            // Reset turns the state back to NORMAL, so Init also fires OnChageState.
            Reset();
        }

        /// <summary>
        /// Symbol의 state를 설정한다.
        /// </summary>
        public void SetState(SymbolState state, int index = 0)
        {
            SymbolParam symbolParam = new SymbolParam();
            symbolParam.state = state;
            symbolParam.index = index;

            // Overwrites are looked up once, with no chaining: an overwrite that points to another
            // overwritten state is not followed again.
            if (m_OverwriteStateList.Count > 0 && ContainOverwriteState(symbolParam.state, symbolParam.index))
            {
                var overwriteStateInfo = GetOverwriteStateInfo(symbolParam.state, symbolParam.index);

                symbolParam.state = overwriteStateInfo.overwriteParam.state;
                symbolParam.index = overwriteStateInfo.overwriteParam.index;

                // A one-time overwrite is removed before the event fires, so the next call for the
                // same target uses the real state.
                if(overwriteStateInfo.useOnce)
                    RemoveOverwriteState(overwriteStateInfo.targetParam.state, overwriteStateInfo.targetParam.index);
            }

            // m_State holds the state after the overwrite, not the one the caller asked for.
            m_State = symbolParam.state;

            if(OnChageState != null)
            {
                OnChageState(symbolParam);
            }
        }

        /// <summary>
        /// 심볼은 상태를 Get해서 사용하지 않지만, 외부의 특정 정보 처리를 위해 필요한 함수.
        /// </summary>
        public SymbolState GetState()
        {
            return m_State;
        }

        /// <summary>
        /// 심볼의 어느 상태(targetState)를 사용하지 않고 다른 상태(overwriteState) 사용하도록 설정.<br/>
        /// useOnce 값이 true인 경우, Overwrite함으로써 타겟 상태를 한번 사용하고 다시 원래대로 되돌린다.
        /// </summary>
        /// <param name="overwriteState">오버라이트하는 상태 값.</param>
        /// <param name="targetState">오버라이트 당하는 상태 값.</param>
        /// <param name="overwriteStateIndex">오버라이트하는 상태 값의 인덱스.</param>
        /// <param name="targetStateIndex">오버라이트 당하는 상태 값의 인덱스.</param>
        /// <param name="useOnce">Overwrite가 일회성으로 동작하는지 대한 여부.</param>
        public void AddOverwriteState(SymbolState overwriteState, SymbolState targetState, int overwriteStateIndex = 0, int targetStateIndex = 0, bool useOnce = true)
        {
            // Only one overwrite exists for each target state and index; a new one replaces the
            // old.
            if (ContainOverwriteState(targetState, targetStateIndex))
            {
                RemoveOverwriteState(targetState, targetStateIndex);
            }

            var overwriteParam = new SymbolParam();
            overwriteParam.state = overwriteState;
            overwriteParam.index = overwriteStateIndex;

            var targetParam = new SymbolParam();
            targetParam.state = targetState;
            targetParam.index = targetStateIndex;

            var overwriteInfo = new OverwriteStateInfo();
            overwriteInfo.useOnce = useOnce;
            overwriteInfo.overwriteParam = overwriteParam;
            overwriteInfo.targetParam = targetParam;

            m_OverwriteStateList.Add(overwriteInfo);
        }

        /// <summary>
        /// 설정된 Overwrite를 제거.
        /// </summary>
        /// <param name="targetState">Overwrite 당하고 있는 상태 값</param>
        /// <param name="targetIndex">Overwrite 당하고 있는 상태 값의 인덱스.</param>
        public void RemoveOverwriteState(SymbolState targetState, int targetIndex)
        {
            int foundIndex;
            for (foundIndex = 0; foundIndex < m_OverwriteStateList.Count; foundIndex++)
            {
                var overwriteInfo = m_OverwriteStateList[foundIndex];
                if (overwriteInfo.targetParam.state == targetState && overwriteInfo.targetParam.index == targetIndex)
                {
                    break;
                }
            }

            if (foundIndex < m_OverwriteStateList.Count)
            {
                m_OverwriteStateList.RemoveAt(foundIndex);
            }
        }

        /// <summary>
        /// 설정된 모든 Overwrite를 제거.
        /// </summary>
        public void RemoveAllOverwriteState()
        {
            m_OverwriteStateList.Clear();
        }

        private OverwriteStateInfo GetOverwriteStateInfo(SymbolState targetState, int targetStateIndex)
        {
            for (var i = 0; i < m_OverwriteStateList.Count; i++)
            {
                var overwriteInfo = m_OverwriteStateList[i];
                if (overwriteInfo.targetParam.state == targetState && overwriteInfo.targetParam.index == targetStateIndex)
                {
                    return overwriteInfo;
                }
            }

            // A default value with useOnce false; callers check ContainOverwriteState before
            // calling this.
            return new OverwriteStateInfo();
        }

        /// <summary>
        /// Overwrite 상태인지 체크하는 함수.
        /// </summary>
        /// <param name="targetState">Overwrite 당하고 있는 상태 값</param>
        /// <param name="targetIndex">Overwrite 당하고 있는 상태 값의 인덱스.</param>
        public bool ContainOverwriteState(SymbolState targetState, int targetIndex)
        {
            for (var i = 0; i < m_OverwriteStateList.Count; i++)
            {
                var overwriteInfo = m_OverwriteStateList[i];
                if (overwriteInfo.targetParam.state == targetState && overwriteInfo.targetParam.index == targetIndex)
                {
                    return true;
                }
            }

            return false;
        }

        private void OnDisable()
        {
            // Disabling always sends NORMAL, and this can use up a one-time overwrite that targets
            // NORMAL.
            Reset();
        }

        /// <summary>
        /// Symbol의 상태를 NORMAL로 되돌린다.<br/>
        /// autoRemoveOverwriteStateOnReset 값이 true인 경우, 설정된 모든 Overwrite도 제거한다.
        /// </summary>
        public void Reset()
        {
            if (autoRemoveOverwriteStateOnReset)
            {
                RemoveAllOverwriteState();
            }

            SetState(SymbolState.NORMAL, 0);
        }

        /// <summary>
        /// Symbol의 고유 ID.
        /// </summary>
        public int ID
        {
            get
            {
                return m_ID;
            }
        }

        /// <summary>
        /// Transfrom 컴포넌트.
        /// </summary>
        public Transform transform
        {
            get
            {
                return m_Tr;
            }
        }

        /// <summary>
        /// 상태가 변경되면 호출되는 이벤트.
        /// </summary>
        public event StateEventDelegate OnChageState;

        /// <summary>
        /// 특정 릴에 속해있을 때 값이 설정되면 호출되는 이벤트.
        /// </summary>
        public event ChangeReelDelegate OnChangeReel;

        /// <summary>
        /// Symbol의 유니크 번호가 변경되면 호출되는 이벤트.
        /// </summary>
        public event ChangeValueDelegate OnChangeValue;

        /// <summary>
        /// Symbol의 Reel에 속한 Strips 인덱스.
        /// </summary>
        public int reelStripsIndex { get; set; }

        /// <summary>
        /// Symbol의 ID가 지정된 ScatterSymbol인지 확인하는 속성.
        /// </summary>
        public bool scatter { get; private set; }

        /// <summary>
        /// Symbol의 ID가 지정된 WildSymbol인지 확인하는 속성.
        /// </summary>
        public bool wild { get; private set; }

        /// <summary>
        /// Symbol의 ID가 지정된 MultiplySymbol인지 확인하는 속성.
        /// </summary>
        public bool multiply { get; private set; }

        /// <summary>
        /// Symbol의 ID가 지정된 JackpotSymbol인지 확인하는 속성.
        /// </summary>
        public bool jackpot { get; private set; }

        /// <summary>
        /// Symbol의 ID가 지정된 ExtraSymbol인지 확인하는 속성.
        /// </summary>
        public bool extra { get; private set; }

        /// <summary>
        /// Symbol의 ID가 지정된 BlankSymbol인지 확인하는 속성.
        /// </summary>
        public bool blank { get; private set; }

        // progressive, free spin, sticky feature등 게임에 따라 심볼상태 컨트롤이 필요할때 사용한다.
        public SymbolStateDisplay symbolStateDisplay { get; private set; }

        /// <summary>
        /// Symbol의 위치하고 있는 릴의 인덱스.<br/>
        /// FreeSpin 기능 구현을 위해 확장한 데이터로 사용하여도 관계없다.
        /// </summary>
        public int reelIndex
        {
            get
            {
                return m_ReelIndex;
            }
            // The event fires on every set, even when the value does not change.
            set
            {
                m_ReelIndex = value;
                if (OnChangeReel != null)
                {
                    OnChangeReel(m_ReelIndex);
                }
            }
        }

        /// <summary>
        /// Symbol의 고유 번호.<br/>
        /// FreeSpin 기능 구현을 위해 확장한 데이터로 사용하여도 관계없다.
        /// </summary>
        public int value
        {
            get
            {
                return m_SymbolValue;
            }
            set
            {
                m_SymbolValue = value;
                if (OnChangeValue != null)
                {
                    OnChangeValue(m_SymbolValue);
                }
            }
        }
        
        /// <summary>
        /// Symbol의 Overwrite 상태 정보.
        /// </summary>
        private struct OverwriteStateInfo
        {
            public bool useOnce;
            public SymbolParam overwriteParam;
            public SymbolParam targetParam;
        }

        /// <summary>
        /// Symbol의 값이 변경될 때 호출되는 Delegate.
        /// </summary>
        /// <param name="value">심볼의 고유번호.</param>
        public delegate void ChangeValueDelegate(int value);

        /// <summary>
        /// Symbol이 특정 릴에 속해있을 때 호출되는 Delegate.
        /// </summary>
        /// <param name="reelIndex">속해있는 릴의 인덱스.</param>
        public delegate void ChangeReelDelegate(int reelIndex);

        /// <summary>
        /// Symbol의 상태가 값이 변경될 때 호출되는 Delegate.
        /// </summary>
        public delegate void StateEventDelegate(SymbolParam param);
    }
}
