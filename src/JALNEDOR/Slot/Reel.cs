using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    /** <summary>릴의 스핀 표현</summary> */
    [DisallowMultipleComponent]
    public sealed class Reel : MonoBehaviour
    {
        [SerializeField]
        private Vector2 m_SymbolSize;                                           // 각 심볼의 사이즈
        [SerializeField]
        private int m_ActiveSymbolCount;                                        // 활성화될 심볼 개수
        [SerializeField]
        private int m_ExtraSymbolCount = 1;                                     // 버퍼 심볼 수 : 정적일 때에도 생성되며, 활성화될 심볼의 상하에 배치되어 자연스러운 모션을 위해 버퍼용으로 사용

        private List<Symbol> m_SymbolList;                                      // 해당 릴에서 생성된 Symbol 리스트

        private Dictionary<int, Symbol> m_StickySymbolDic;                      // 스티키 심볼을 관리하는 딕셔너리

        private ReelStrips m_ReelStrips;                                        // 릴 스트립(심볼이 배치되어 있는 리스트 및 인덱스 관리)
        private BaseReelSpin m_ReelSpin;                                        // 각 릴의 회전체 (X축 or Y축)

        public Vector2 symbolSize { get { return m_SymbolSize; } }              // 각 심볼의 사이즈
        public int activeSymbolCount { get { return m_ActiveSymbolCount; } }    // 활성화될 심볼 개수
        public int extraSymbolCount { get { return m_ExtraSymbolCount; } }        // 버퍼 심볼 개수
        public int symbolCount { get; private set; }                            // 심볼 전체 개수 (활성화될 심볼 개수 + 버퍼 심볼 개수 * 2)
        public int index { get; private set; }                                  // 릴 인덱스

        #region 릴&릴 스핀 초기화 관련 메소드
        public void Init(int index)
        {
            this.index = index;

            m_SymbolList = new List<Symbol>();
            m_StickySymbolDic = new Dictionary<int, Symbol>();

            // The symbol list holds buffer symbols above and below the visible ones. For 3 active
            // symbols and 1 extra, that is 3 + 1 * 2 = 5.
            symbolCount = m_ActiveSymbolCount + m_ExtraSymbolCount * 2;
            m_ReelSpin = GetComponent<BaseReelSpin>();

            // A reel without a BaseReelSpin can still hold symbols. The spin calls below then do
            // nothing.
            if (m_ReelSpin != null)
                m_ReelSpin.Init();
        }
        #endregion

        #region 릴 스핀 관련 메소드
        /** <summary>릴 회전 속도 증가 시키기</summary> */
        public void StartSpin()
        {
            if (m_ReelSpin == null) return;
            m_ReelSpin.StartSpin();
        }

        /** <summary>릴 회전 속도 감소 시키기 (overTime : 이 파라미터가 0으로 들어오면 설정된 값에서 시간을 계산, overTime이 0이 아닌 값이 들어오면 그 시간을 대체)</summary> */
        public void StopSpin(bool forceStop = false, float overTime = 0)
        {
            if (m_ReelSpin == null) return;
            m_ReelSpin.StopSpin(forceStop, overTime);
        }

        /** <summary>릴 넛지 인덱스까지 릴 회전 속도 감소 시키기 (overTime : 이 파라미터가 0으로 들어오면 설정된 값에서 시간을 계산, overTime이 0이 아닌 값이 들어오면 그 시간을 대체)</summary> */
        public void StopSpin(int nudgeIndex, bool nudgeImmediately = false, bool forceStop = false, float overTime = 0)
        {
            if (m_ReelSpin == null) return;
            m_ReelSpin.StopSpin(nudgeIndex, nudgeImmediately, forceStop, overTime);
        }

        /** <summary>릴 넛지 시작</summary> */
        public void StartNudge()
        {
            if (m_ReelSpin == null) return;
            m_ReelSpin.StartNudge();
        }

        /** <summary>릴 회전 여부</summary>  */
        public bool isSpin
        {
            get { return m_ReelSpin == null ? false : m_ReelSpin.isSpin; }
        }

        /** <summary>릴 회전체 (월드 좌표 Y축 or X축)</summary>  */
        public BaseReelSpin spin { get { return m_ReelSpin; } }
        #endregion

        #region 릴 스트립 관련 메소드
        public void SetReelStrips(ReelStrips reelStrips)
        {
            m_ReelStrips = reelStrips;
        }

        public ReelStrips GetReelStrips()
        {
            return m_ReelStrips;
        }

        /** <summary>ReelStrips에서 설정된 릴이 멈출 심볼 인덱스 참조</summary>  */
        public int GetReelStripsStopSymbolIndex()
        {
            return m_ReelStrips.stopSymbolIndex;
        }

        /** <summary>현재 ReelStrips 인덱스를 처음 부터 시작하도록 초기화</summary>  */
        public void RewindReelStrips()
        {
            m_ReelStrips.Jump(0);
        }

        /** <summary>다음 ReelStrips 이동</summary>  */
        public void NextReelStrips()
        {
            m_ReelStrips.Next();
        }

        /** <summary>이전 ReelStrips 이동</summary>  */
        public void PrevReelStrips()
        {
            m_ReelStrips.Prev();
        }

        /** <summary>ReelStrips의 인덱스 세팅</summary>  */
        public void JumpReelStrips(int index)
        {
            m_ReelStrips.Jump(index);
        }

        /** <summary>ReelStrips의 길이</summary>  */
        public int GetReelStripsLength()
        {
            return m_ReelStrips.length;
        }

        /** <summary>ReelStrips를 통해 목표 인덱스에 해당하는 인덱스 계산</summary>  */
        public int CalcReelStripsIndex(int targetIndex)
        {
            return m_ReelStrips.CalcIndex(targetIndex);
        }

        /** <summary>ReelStrips의 현재 인덱스 참조</summary>  */
        public int GetReelStripsCurrentIndex()
        {
            return m_ReelStrips.GetCurrentIndex();
        }
        #endregion

        #region Symbol 생성&제거 및 조작 관련 메소드
        public int SymbolListCount { get { return m_SymbolList.Count; } }

        /** <summary>Symbol 생성</summary> */
        public Symbol CreateSymbol(int reelStripsIndex, bool insertFirstIndex = false)
        {
            ReelStripsSymbolInfo info = m_ReelStrips.GetInfo(reelStripsIndex);
            Symbol symbol = SymbolManager.Instance.Get(info.id);
            symbol.reelStripsIndex = reelStripsIndex;
            symbol.reelIndex = this.index;
            symbol.value = info.value;

            // Inserting at the front lets a spin push new symbols in above the existing ones,
            // keeping the list ordered top to bottom.
            if (insertFirstIndex) m_SymbolList.Insert(0, symbol);
            else m_SymbolList.Add(symbol);

            return symbol;
        }

        /** <summary>Symbol 제거</summary>  */
        public void DestroySymbol(Symbol symbol)
        {
            // The symbol must belong to this reel's list.
            int index = m_SymbolList.IndexOf(symbol);
            m_SymbolList.RemoveAt(index);
            SymbolManager.Instance.Return(symbol);
        }

        /**
         * <summary>ReelStrips에서 심볼 ID를 가져와 특정 인덱스에 설정</summary>
         * <param name="index">심볼이 배치될 인덱스
         * <param name="id">심볼 ID (음수가 들어오면 ReelStrips에서 심볼 ID를 가져옴)
         * <param name="ignoreExtraSymbols">추가 심볼을 무시할지 파라미터</param>
         */
        private Symbol SetSymbol(int index, int id, int reelStripsIndex, bool ignoreExtraSymbols = true)
        {
            // Visible indices are shifted past the top buffer symbols. With 1 extra symbol,
            // visible index 0 becomes list index 1.
            index = ignoreExtraSymbols ? index + extraSymbolCount : index;
            Symbol prevSymbol = GetSymbolIncludeExtraSymbols(index);
            // The strip index is wrapped by the reel strip before use, so out-of-range values are
            // accepted here.
            reelStripsIndex = CalcReelStripsIndex(reelStripsIndex);
            // Only positive ids are used directly. Zero or a negative id takes the id from the
            // reel strip at reelStripsIndex.
            bool createById = id > 0;

            // symbol 생성
            Symbol symbol = SymbolManager.Instance.Get(createById ? id : m_ReelStrips.GetInfo(reelStripsIndex).id);
            // A symbol chosen by id keeps the replaced symbol's strip position, so the reel's
            // place on the strip stays the same.
            symbol.reelStripsIndex = createById ? prevSymbol.reelStripsIndex : reelStripsIndex;
            symbol.reelIndex = this.index;
            // The new symbol takes the old one's parent, position and rotation, so it appears in
            // the same spot mid-spin.
            symbol.transform.SetParent(prevSymbol.transform.parent, false);
            symbol.transform.position = prevSymbol.transform.position;
            symbol.transform.eulerAngles = prevSymbol.transform.eulerAngles;

            // 기존 symbol 제거
            SymbolManager.Instance.Return(prevSymbol);

            // 심볼 리스트에 저장
            m_SymbolList[index] = symbol;
            return symbol;
        }

        /**
         * <summary>ReelStrips에서 심볼 ID로 특정 인덱스에 심볼 설정</summary>
         * <param name="index">심볼이 배치될 인덱스
         * <param name="id">심볼 ID (음수가 들어오면 ReelStrips에서 심볼 ID를 가져옴)
         */
        public Symbol SetSymbol(int index, int id)
        {
            // A strip index of 0 only matters when id is 0 or negative; it then picks the symbol
            // at strip position 0.
            return SetSymbol(index, id, 0, true);
        }

        public Symbol SetSymbolWithReelStripsIndex(int index, int reelStripsIndex)
        {
            return SetSymbol(index, -1, reelStripsIndex, true);
        }

        /**
         * <summary>ReelStrips에서 심볼 ID로 특정 인덱스에 심볼 설정 (버퍼 심볼 범위까지 포함하여 설정)</summary>
         * <param name="index">심볼이 배치될 인덱스
         * <param name="id">심볼 ID (음수가 들어오면 ReelStrips에서 심볼 ID를 가져옴)
         */
        public Symbol SetSymbolIncludeExtraSymbols(int index, int id)
        {
            return SetSymbol(index, id, 0, false);
        }

        public Symbol SetSymbolIncludeExtraSymbolsWithReelStripsIndex(int index, int reelStripsIndex)
        {
            return SetSymbol(index, -1, reelStripsIndex, false);
        }

        /** <summary>인덱스에 해당하는 심볼 참조</summary> */
        public Symbol GetSymbol(int index, bool includeSticky = false)
        {
            // Sticky symbols are keyed by visible index, without the buffer offset.
            if (includeSticky && m_StickySymbolDic.ContainsKey(index))
            {
                return m_StickySymbolDic[index];
            }
            else
            {
                index += extraSymbolCount;
                return m_SymbolList[index];
            }
        }

        /** <summary>인덱스에 해당하는 심볼 참조 (버퍼 심볼 포함)</summary> */
        public Symbol GetSymbolIncludeExtraSymbols(int index, bool includeSticky = false)
        {
            if (includeSticky)
            {
                // The list index is converted back to a visible index to look up sticky symbols.
                // Buffer slots map to negative keys, which never match.
                int i = index - m_ExtraSymbolCount;
                if (m_StickySymbolDic.ContainsKey(i))
                {
                    return m_StickySymbolDic[i];
                }
            }

            return m_SymbolList[index];
        }

        /** <summary>릴에 해당 심볼이 존재하는지 여부</summary>  */
        public bool ContainSymbol(int symbolID, bool includeSticky = false)
        {
            for (int i = 0; i < m_ActiveSymbolCount; i++)
            {
                if (GetSymbol(i, includeSticky).ID == symbolID)
                {
                    return true;
                }
            }

            return false;
        }

        /** <summary>릴에 해당 심볼이 존재하는지 여부(버퍼 심볼 포함)</summary>  */
        public bool ContainSymbolIncludeExtraSymbols(int symbolID, bool includeSticky = false)
        {
            // Every list index is scanned, including the top and bottom buffer symbols.
            for (int i = 0; i < m_SymbolList.Count; i++)
            {
                if (GetSymbolIncludeExtraSymbols(i, includeSticky).ID == symbolID)
                {
                    return true;
                }
            }

            return false;
        }

        /** <summary>모든 심볼들 상태 변경 (index : 심볼 리스트 인덱스)</summary> */
        public void SetAllSymbolsState(SymbolState state, bool ignoreStickySymbols = false, int index = 0)
        {
            // A symbol ID of -1 with no index list targets every symbol, including buffers.
            SetAllSymbolsState(null, -1, state, ignoreStickySymbols, index, false, state, 0);
        }

        /** <summary>리스트 인덱스에 해당하는 심볼들 상태 변경</summary> */
        public void SetAllSymbolsState(List<int> symbolIndexList, SymbolState state, bool ignoreStickySymbols = false,
            int index = 0)
        {
            SetAllSymbolsState(symbolIndexList, -1, state, ignoreStickySymbols, index, false, state, 0);
        }

        public void SetAllSymbolsState(List<int> symbolIndexList, SymbolState targetState, SymbolState otherState,
            bool ignoreStickySymbols = false, int index = 0, int otherIndex = 0)
        {
            SetAllSymbolsState(symbolIndexList, -1, targetState, ignoreStickySymbols, index, true, otherState, otherIndex);
        }

        /** <summary>ID가 같은 심볼들 상태 변경 (index : 심볼 리스트 인덱스)</summary> */
        public void SetAllSymbolsState(int symbolID, SymbolState state, bool ignoreStickySymbols = false, int index = 0)
        {
            SetAllSymbolsState(null, symbolID, state, ignoreStickySymbols, index, false, state, 0);
        }

        public void SetAllSymbolsState(int symbolID, SymbolState targetState, SymbolState otherState,
            bool ignoreStickySymbols = false, int index = 0, int otherIndex = 0)
        {
            SetAllSymbolsState(null, symbolID, targetState, ignoreStickySymbols, index, true, otherState, otherIndex);
        }

        private void SetAllSymbolsState(List<int> symbolIndexList, int symbolID, SymbolState targetState, bool ignoreStickySymbols, int index,
            bool useOhterState, SymbolState otherState, int otherIndex)
        {
            for (int i = 0; i < m_SymbolList.Count; i++)
            {
                // The sticky dictionary is keyed by visible index, so the buffer offset is
                // removed. Buffer slots give negative keys.
                int idx = i - m_ExtraSymbolCount;
                Symbol symbol = null;
                // Unless ignoreStickySymbols is set, a sticky symbol takes the state change
                // instead of the symbol underneath it.
                if (ignoreStickySymbols)
                {
                    symbol = m_SymbolList[i];
                }
                else
                {
                    if (m_StickySymbolDic.ContainsKey(idx))
                    {
                        symbol = m_StickySymbolDic[idx];
                    }
                    else
                    {
                        symbol = m_SymbolList[i];
                    }
                }

                bool isTargetSymbol = false;
                if (symbolID > -1)
                {
                    // Matching by ID is limited to visible slots. Buffer symbols with the same ID
                    // only get otherState.
                    isTargetSymbol = i >= m_ExtraSymbolCount && i < (SymbolListCount - m_ExtraSymbolCount) && symbolID == symbol.ID;
                }
                else
                {
                    // Index lists use visible indices. A null list matches every slot, buffers
                    // included.
                    isTargetSymbol = symbolIndexList == null ? true : symbolIndexList.Contains(idx);
                }

                if (isTargetSymbol)
                {
                    symbol.SetState(targetState, index);
                }
                else
                {
                    if (useOhterState) symbol.SetState(otherState, otherIndex);
                }
            }
        }
        #endregion

        #region Sticky Symbol 생성&제거 & 조작 & 찾기 관련 메소드
        /**
         * <summary>Sticky 심볼 생성, 현재 있는 심볼에 원본 심볼의 특성을 주입</summary> 
         * <param name="index">심볼이 배치될 인덱스</param>
         */
        public Symbol AddStickySymbol(int index)
        {
            // 현재 있는 심볼 참조
            Symbol currentSymbol = GetSymbol(index);

            // The sticky copy is placed at the current symbol's world position.
            return AddStickySymbol(index, new Vector2(currentSymbol.transform.position.x, currentSymbol.transform.position.y), false);
        }

        /**
         * <summary>Sticky 심볼 생성, 현재 있는 심볼에 원본 심볼의 특성을 주입</summary> 
         * <param name="index">심볼이 배치될 인덱스</param>
         * <param name="pos">심볼 위치</param>
         * <param name="isLocalPosition">현재 심볼에 적용되는 월드&로컬 좌표계 여부 (true = 로컬, false = 월드)</param>
         */
        public Symbol AddStickySymbol(int index, Vector2 pos, bool isLocalPosition = false)
        {
            // This overload never replaces an existing sticky symbol. It returns null instead.
            if (m_StickySymbolDic.ContainsKey(index)) return null;

            // 현재 있는 심볼 참조
            Symbol currentSymbol = GetSymbol(index);
            // The sticky copy is a separate pooled symbol parented to the reel. It is not part of
            // the symbol list, so spinning does not move it.
            Symbol stickySymbol = SymbolManager.Instance.Get(currentSymbol.ID);         // Sticky 심볼 생성
            stickySymbol.transform.SetParent(transform, false);                         // Sticky 심볼 위치 조정
            stickySymbol.reelStripsIndex = currentSymbol.reelStripsIndex;
            stickySymbol.reelIndex = currentSymbol.reelIndex;
            if (isLocalPosition)
            {
                // Only x and y are taken from pos. z is always the current symbol's world z, even
                // when the position is local.
                stickySymbol.transform.localPosition = new Vector3(pos.x, pos.y, currentSymbol.transform.position.z);
            }
            else
            {
                stickySymbol.transform.position = new Vector3(pos.x, pos.y, currentSymbol.transform.position.z);
            }

            stickySymbol.SetState(SymbolState.STICKY);                                  // Sticky 심볼로 변경
            m_StickySymbolDic.Add(index, stickySymbol);                                 // Sticky 심볼을 딕셔너리에 저장

            return stickySymbol;
        }

        /**
         * <summary>Sticky 심볼 생성</summary>
         * <param name="index">심볼이 배치될 인덱스</param>
         * <param name="symbolID">심볼 ID</param>
         */
        public Symbol AddStickySymbol(int index, int symbolID, bool overwrite = true)
        {
            // 현재 있는 심볼 참조
            Symbol currentSymbol = GetSymbol(index);

            return AddStickySymbol(index, symbolID, new Vector2(currentSymbol.transform.position.x, currentSymbol.transform.position.y), overwrite);
        }

        /**
         * <summary>Sticky 심볼 생성</summary>
         * <param name="index">심볼이 배치될 인덱스</param>
         * <param name="symbolID">심볼 ID</param>
         * <param name="pos">심볼 위치</param>
         * <param name="isLocalPosition">현재 심볼에 적용되는 월드&로컬 좌표계 여부 (true = 로컬, false = 월드)</param>
         */
        public Symbol AddStickySymbol(int index, int symbolID, Vector2 pos, bool overwrite = true, bool isLocalPosition = false)
        {
            // An existing sticky symbol is returned to the pool and replaced, unless overwrite is
            // false, in which case this returns null.
            if (m_StickySymbolDic.ContainsKey(index))
            {
                if (overwrite) RemoveStickySymbol(index);
                else return null;
            }

            // 현재 있는 심볼 참조
            Symbol currentSymbol = GetSymbol(index);
            Symbol stickySymbol = SymbolManager.Instance.Get(symbolID);                 // Sticky 심볼 생성
            stickySymbol.reelStripsIndex = currentSymbol.reelStripsIndex;
            stickySymbol.reelIndex = currentSymbol.reelIndex;
            stickySymbol.transform.SetParent(transform, false);                         // Sticky 심볼 위치 조정

            if (isLocalPosition)
            {
                stickySymbol.transform.localPosition = new Vector3(pos.x, pos.y, currentSymbol.transform.position.z);
            }
            else
            {
                stickySymbol.transform.position = new Vector3(pos.x, pos.y, currentSymbol.transform.position.z);
            }

            stickySymbol.SetState(SymbolState.STICKY);                                  // Sticky 심볼로 변경
            m_StickySymbolDic.Add(index, stickySymbol);                                 // Sticky 심볼을 딕셔너리에 저장

            return stickySymbol;
        }

        /**
         * <summary>인덱스에 해당하는 Sticky 심볼 제거</summary>
         * <param name="index">심볼 인덱스</param>
         */
        public void RemoveStickySymbol(int index)
        {
            if (m_StickySymbolDic.ContainsKey(index))
            {
                Symbol symbol = m_StickySymbolDic[index];
                // The pooled symbol is returned before its key is removed. The key is then free
                // for a new sticky symbol.
                SymbolManager.Instance.Return(symbol);
                m_StickySymbolDic.Remove(index);
            }
        }

        /** <summary>해당 릴의 모든 Sticky 심볼 제거</summary> */
        public void RemoveAllStickySymbols()
        {
            // Every sticky symbol goes back to the pool before the dictionary is cleared. The
            // dictionary is not changed during the loop.
            foreach (KeyValuePair<int, Symbol> pair in m_StickySymbolDic)
            {
                SymbolManager.Instance.Return(pair.Value);
            }

            m_StickySymbolDic.Clear();
        }

        /**
         * <summary>Sticky 심볼이 포함 여부 체크</summary>
         * <returns>Sticky 심볼 포함 여부</returns>
         */
        public bool ContainsStickySymbols()
        {
            return m_StickySymbolDic.Count > 0;
        }
        #endregion

        #region @OBSOLATE
        public bool IsStickySymbol(int index)
        {
            return m_StickySymbolDic.ContainsKey(index);
        }
        #endregion

        public int GetStickySymbolIndex(Symbol stickySymbol)
        {
            // Only visible indices are searched. -1 means the symbol is not sticky on this reel.
            for (int i = 0; i < activeSymbolCount; i++)
            {
                if (IsStickySymbol(i) && m_StickySymbolDic[i] == stickySymbol)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
