using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Pools the symbols of the running slot, one pool per symbol id, made from the symbol prefabs
    /// of its SlotDataInfo. A returned symbol is only deactivated; Get activates it again.
    /// </summary>
    public class SymbolManager : Singleton<SymbolManager>
    {
        private Dictionary<int, SlotDataSymbolInfo> m_InfoDic = new Dictionary<int, SlotDataSymbolInfo>();
        private Dictionary<int, Stack<Symbol>> m_PoolDic = new Dictionary<int, Stack<Symbol>>();
        private SlotDataSymbolInfo[] m_InfoArray = new SlotDataSymbolInfo[0];

        /// <summary>
        /// Forgets the previous slot's symbols and makes preloadCount symbols of each id.
        /// </summary>
        public void Init(SlotDataSymbolInfo[] infos, int preloadCount)
        {
            Clear();
            m_InfoArray = infos;
            foreach (var info in infos)
            {
                m_InfoDic[info.id] = info;
                m_PoolDic[info.id] = new Stack<Symbol>();
                for (int i = 0; i < preloadCount; i++)
                {
                    Return(Create(info));
                }
            }
        }

        public SlotDataSymbolInfo[] GetSymbolInfoArray()
        {
            return m_InfoArray;
        }

        public bool IsBlank(int id)
        {
            SlotDataSymbolInfo info;
            return m_InfoDic.TryGetValue(id, out info) && info.blank;
        }

        public Symbol Get(int id)
        {
            Stack<Symbol> pool = m_PoolDic[id];
            // Symbols destroyed with their parent reel are skipped.
            while (pool.Count > 0)
            {
                Symbol pooled = pool.Pop();
                if (pooled != null)
                {
                    pooled.gameObject.SetActive(true);
                    return pooled;
                }
            }

            return Create(m_InfoDic[id]);
        }

        public void Return(Symbol symbol)
        {
            symbol.gameObject.SetActive(false);
            m_PoolDic[symbol.ID].Push(symbol);
        }

        /// <summary>
        /// Destroys the pooled symbols and drops the manager; the next use makes a new one.
        /// </summary>
        public override void Release()
        {
            Clear();
            base.Release();
        }

        private void Clear()
        {
            foreach (var pool in m_PoolDic.Values)
            {
                foreach (var symbol in pool)
                {
                    if (symbol != null)
                    {
                        Object.Destroy(symbol.gameObject);
                    }
                }
            }

            m_PoolDic.Clear();
            m_InfoDic.Clear();
            m_InfoArray = new SlotDataSymbolInfo[0];
        }

        private Symbol Create(SlotDataSymbolInfo info)
        {
            Symbol symbol = Object.Instantiate(info.symbol);
            symbol.Init(info);
            return symbol;
        }
    }
}
