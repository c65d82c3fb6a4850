using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Shows the look of a symbol for its state: each state lists its looks, the state's index
    /// picks one (the last when the index is past the end), and every other look is hidden. A
    /// state with no entry keeps the current look.
    /// </summary>
    [RequireComponent(typeof(Symbol))]
    public class SymbolStateDisplay : MonoBehaviour
    {
        [Serializable]
        public class StateInfo
        {
            public SymbolState state;
            public List<GameObject> itemList = new List<GameObject>();
        }

        [SerializeField]
        protected List<StateInfo> m_StateList = new List<StateInfo>();

        protected Symbol m_Symbol;

        protected virtual void Awake()
        {
            m_Symbol = GetComponent<Symbol>();
            m_Symbol.OnChageState += OnChangeSymbolState;
        }

        protected virtual void OnDestroy()
        {
            m_Symbol.OnChageState -= OnChangeSymbolState;
        }

        protected virtual void OnChangeSymbolState(SymbolParam param)
        {
            StateInfo info = m_StateList.Find(x => x.state == param.state);
            if (info == null || info.itemList.Count == 0)
            {
                return;
            }

            GameObject current = info.itemList[Mathf.Clamp(param.index, 0, info.itemList.Count - 1)];
            foreach (var stateInfo in m_StateList)
            {
                foreach (var item in stateInfo.itemList)
                {
                    item.SetActive(item == current);
                }
            }
        }
    }
}
