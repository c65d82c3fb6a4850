/*
 * Draws payline highlights over the reels' symbols with pooled LineRenderers, in a style chosen by
 * m_PaylinesType. Init must run first: it creates one PaylineItem per payline, the box cache and
 * the pool. Draw looks up the item for a payline index, picks a colour and sends the payline's
 * cell list to DrawLine, DrawBox or DrawBoxAndLine, which place renderers at symbol world
 * positions and add them to the item's lines. Clear gives those renderers back to the pool, resets
 * every item and empties the box cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    public class Paylines : MonoBehaviour, IPaylines
    {
        [SerializeField]
        private LineRenderer m_PaylineObject = null;
        [SerializeField]
        private PaylinesType m_PaylinesType;
        [SerializeField]
        private int m_PreloadPaylineCount = 10;
        /// <summary>
        /// Colour per payline, indexed by line index; Draw uses white for any index at or past the
        /// end of this list.
        /// </summary>
        public List<Color> colors;
        [SerializeField]
        private bool m_IsLineTheme = false;

        private Transform m_SlotTransform;
        private ObjectPool<LineRenderer> m_ObjectPool;
        private ReelController m_ReelController;
        private Dictionary<int, PaylineItem> m_ActivatedPaylineDic; // Key : 라인 인덱스, Value : 활성화된 라인 오브젝트들&활성 상태 플래그
        /// <summary>
        /// Each inner list holds one flat cell index per reel, in reel order; a cell decodes as
        /// reel = index % reelCount and row = index / reelCount.
        /// </summary>
        private List<List<int>> m_PaylineList;
        private Dictionary<Vector2, LineRenderer> m_BoxPaylineDic; // Key : Vector2.x(릴 인덱스), Vector2.y(심볼 인덱스)... Value : 캐싱된 박스 형태의 LineRenderer

        public void Init(ReelController reelController, List<List<int>> paylineList)
        {
            m_ReelController = reelController;
            m_PaylineList = paylineList;

            m_BoxPaylineDic = new Dictionary<Vector2, LineRenderer>();
            m_ActivatedPaylineDic = new Dictionary<int, PaylineItem>();
            // Needs a BaseSlotMachine on this object or an ancestor; otherwise reading .transform
            // on the null result throws.
            m_SlotTransform = GetComponentInParent<BaseSlotMachine>().transform;

            // One idle entry per payline, so Draw can accept exactly the indices 0 to
            // paylineList.Count - 1.
            for (int i = 0; i < paylineList.Count; i++)
            {
                PaylineItem paylineItem = new PaylineItem();
                paylineItem.isIdle = true;
                paylineItem.lines = new List<LineRenderer>();
                m_ActivatedPaylineDic.Add(i, paylineItem);
            }

            // The pool starts with m_PreloadPaylineCount clones of the prefab; each clone is set
            // to world space because every position written below comes from symbol world
            // positions.
            m_ObjectPool = new ObjectPool<LineRenderer>(m_PreloadPaylineCount, () =>
            {
                LineRenderer renderer = Instantiate<LineRenderer>(m_PaylineObject.GetComponent<LineRenderer>());
                renderer.useWorldSpace = true;
                return renderer;
            }, true);
        }

        /**
         * <summary>해당 인덱스의 페이라인 드로우</summary>
         * <param name="lineIndex">페이라인 인덱스</param>
         * <param name="clear">이전에 드로우 된 페이라인 클리어 여부</param>
         */
        public void Draw(int lineIndex, int length, bool clear = true)
        {
            // 이전에 드로우 된 페이라인 클리어
            if (clear) Clear();

            // An unknown index is ignored. A non-idle item is also skipped, which stops repeated
            // Draw calls with clear = false from stacking duplicates; only the line and
            // box-with-line modes set isIdle to false.
            if (!m_ActivatedPaylineDic.ContainsKey(lineIndex)) return;
            PaylineItem paylineItem = m_ActivatedPaylineDic[lineIndex];
            if (!paylineItem.isIdle) return;

            Color color = Color.white;
            // For example, with three colours, line index 3 falls back to white.
            if (colors.Count > lineIndex)
                color = colors[lineIndex];

            if (m_PaylinesType == PaylinesType.Line)
            {
                DrawLine(paylineItem, m_PaylineList[lineIndex], color);
            }
            else if (m_PaylinesType == PaylinesType.Box)
            {
                // Full modes draw every reel's cell; the OnlyHit modes draw only the first
                // `length` cells of the payline.
                DrawBox(paylineItem, m_PaylineList[lineIndex], color, m_ReelController.GetCount());
            }
            else if (m_PaylinesType == PaylinesType.BoxOnlyHit)
            {
                DrawBox(paylineItem, m_PaylineList[lineIndex], color, length);
            }
            else if (m_PaylinesType == PaylinesType.BoxAndCenterLine)
            {
                DrawBoxAndLine(paylineItem, m_PaylineList[lineIndex], color, m_ReelController.GetCount(), LineType.CENTER);
            }
            else if (m_PaylinesType == PaylinesType.BoxAndCenterLineOnlyHit)
            {
                DrawBoxAndLine(paylineItem, m_PaylineList[lineIndex], color, length, LineType.CENTER);
            }
            else if (m_PaylinesType == PaylinesType.BoxAndEdgeLine)
            {
                DrawBoxAndLine(paylineItem, m_PaylineList[lineIndex], color, m_ReelController.GetCount(), LineType.EDGE);
            }
            else if (m_PaylinesType == PaylinesType.BoxAndEdgeLineOnlyHit)
            {
                DrawBoxAndLine(paylineItem, m_PaylineList[lineIndex], color, length, LineType.EDGE);
            }
        }

        /** <summary>박스 형태로 그리기</summary> */
        private void DrawBox(PaylineItem paylineItem, List<int> indexList, Color color, int length)
        {
            // Decoding example: with 5 reels, cell index 7 gives reel 2 and row 1.
            int reelCount = m_ReelController.GetCount();

            for (int i = 0; i < length; i++)
            {
                int index = indexList[i];
                int reelIndex = index % reelCount;
                int symbolIndex = index / reelCount;

                Reel reel = m_ReelController.GetReel(reelIndex);
                Symbol symbol = reel.GetSymbol(symbolIndex);
                Vector2 symbolSize = reel.symbolSize;
                Vector3 symbolPos = symbol.transform.position;
                LineRenderer renderer = null;

                Vector2 key = new Vector2(reelIndex, symbolIndex);
                // A cell already boxed in this draw cycle reuses its cached renderer: it is
                // recoloured and added to this item's lines too, so one renderer can appear in
                // several items' lists.
                if (m_BoxPaylineDic.ContainsKey(key))
                {
                    // 캐싱된 박스형 LineRenderer
                    renderer = m_BoxPaylineDic[key];
                }
                else
                {
                    renderer = m_ObjectPool.Get();
                    renderer.transform.SetParent(transform, false);

                    // Five points trace top-left, top-right, bottom-right, bottom-left and back to
                    // top-left to close the box. For example, a symbol at (0,0) with size (2,1)
                    // gives (-1,0.5), (1,0.5), (1,-0.5), (-1,-0.5), (-1,0.5), all at this object's
                    // z.
                    renderer.positionCount = 5;
                    renderer.SetPosition(0, new Vector3(symbolPos.x + (-0.5f * symbolSize.x), symbolPos.y + (0.5f * symbolSize.y), transform.position.z));
                    renderer.SetPosition(1, new Vector3(symbolPos.x + (0.5f * symbolSize.x), symbolPos.y + (0.5f * symbolSize.y), transform.position.z));
                    renderer.SetPosition(2, new Vector3(symbolPos.x + (0.5f * symbolSize.x), symbolPos.y + (-0.5f * symbolSize.y), transform.position.z));
                    renderer.SetPosition(3, new Vector3(symbolPos.x + (-0.5f * symbolSize.x), symbolPos.y + (-0.5f * symbolSize.y), transform.position.z));
                    renderer.SetPosition(4, new Vector3(symbolPos.x + (-0.5f * symbolSize.x), symbolPos.y + (0.5f * symbolSize.y), transform.position.z));

                    m_BoxPaylineDic.Add(key, renderer);
                }

                renderer.startColor = color;
                renderer.endColor = color;
                paylineItem.lines.Add(renderer);
            }
        }

        /** <summary>박스 형태로 그린 후 심볼간 연결되는 라인을 중앙 혹은 가장자리로 그리기</summary> */
        private void DrawBoxAndLine(PaylineItem paylineItem, List<int> indexList, Color color, int length, LineType lineType)
        {
            // Boxes are drawn first, and the connecting segments are added after them.
            DrawBox(paylineItem, indexList, color, length);

            int reelCount = m_ReelController.GetCount();
            paylineItem.isIdle = false;
            Vector3 prevPos = Vector3.zero;

            // Cells below `length` get connector segments between their boxes. At the first cell
            // past `length`, the rest of the payline goes to DrawLine, starting from the last
            // box's right edge, and the loop ends. If `length` covers the whole list, no tail line
            // is drawn.
            for (int i = 0; i < indexList.Count; i++)
            {
                if (i < length)
                {
                    int index = indexList[i];
                    int reelIndex = index % reelCount;
                    int symbolIndex = index / reelCount;

                    Reel reel = m_ReelController.GetReel(reelIndex);
                    Symbol symbol = reel.GetSymbol(symbolIndex);
                    Vector2 symbolSize = reel.symbolSize;
                    Vector3 symbolPos = symbol.transform.position;

                    // The first cell has no predecessor, so no segment is drawn for it. Each later
                    // segment runs from the previous box's right-edge midpoint (prevPos) to the
                    // current box's left edge.
                    if (i != 0)
                    {
                        LineRenderer renderer = m_ObjectPool.Get();
                        renderer.transform.SetParent(transform, false);

                        renderer.positionCount = 2;
                        renderer.startColor = color;
                        renderer.endColor = color;

                        if (lineType == LineType.CENTER)
                        {
                            renderer.SetPosition(0, new Vector3(prevPos.x, prevPos.y, transform.position.z));
                            renderer.SetPosition(1, new Vector3(symbolPos.x - (0.5f * symbolSize.x), symbolPos.y, transform.position.z));
                        }
                        else if (lineType == LineType.EDGE)
                        {
                            // When the row index rises, the segment starts half a symbol height
                            // above prevPos and ends half a height below the current centre. When
                            // it falls, the offsets are reversed, and equal rows stay on the
                            // centre line. The current reel's symbolSize is used for both ends.
                            int prevSymbolIndex = indexList[i - 1] / reelCount;

                            renderer.SetPosition(0, new Vector3(prevPos.x,
                                symbolIndex > prevSymbolIndex ? prevPos.y + (0.5f * symbolSize.y) : symbolIndex < prevSymbolIndex ? prevPos.y + (-0.5f * symbolSize.y) : prevPos.y,
                                transform.position.z));

                            renderer.SetPosition(1, new Vector3(symbolPos.x - (0.5f * symbolSize.x),
                                symbolIndex > prevSymbolIndex ? symbolPos.y + (-0.5f * symbolSize.y) : symbolIndex < prevSymbolIndex ? symbolPos.y + (0.5f * symbolSize.y) : symbolPos.y,
                                transform.position.z));
                        }

                        paylineItem.lines.Add(renderer);
                    }

                    // Right-edge midpoint of this box, which becomes the start of the next segment
                    // or of the tail line.
                    prevPos = new Vector3(symbolPos.x + (0.5f * symbolSize.x), symbolPos.y, transform.position.z);
                }
                else
                {
                    DrawLine(paylineItem, indexList, color, i, prevPos);
                    break;
                }
            }
        }

        /** <summary>Line 형태의 페이라인 드로우</summary> */
        private void DrawLine(PaylineItem paylineItem, List<int> indexList, Color color, int startIndex = 0, Vector3 startPos = default(Vector3))
        {
            int reelCount = m_ReelController.GetCount();

            LineRenderer renderer = m_ObjectPool.Get();
            renderer.transform.SetParent(transform, false);
            // One leading point, one point per cell from startIndex on, and one trailing point.
            // For example, 5 cells from startIndex 0 give 7 points; from startIndex 3 they give 4
            // points (start, cell 3, cell 4, end).
            renderer.positionCount = indexList.Count + 2 - startIndex;
            renderer.startColor = color;
            renderer.endColor = color;

            int posIndex = 0;
            Vector3 pos = Vector3.zero;
            for (int i = startIndex; i < indexList.Count; i++)
            {
                int index = indexList[i];
                int reelIndex = index % reelCount;
                int symbolIndex = index / reelCount;

                Reel reel = m_ReelController.GetReel(reelIndex);
                Symbol symbol = reel.GetSymbol(symbolIndex);
                Vector2 symbolSize = reel.symbolSize;
                Vector3 symbolPos = symbol.transform.position;

                if (i == startIndex)
                {
                    // A full line starts at the left edge of the first symbol. A tail continues
                    // from the box edge passed in as startPos.
                    if (startIndex == 0)
                    {
                        pos = new Vector3(symbolPos.x - (0.5f * symbolSize.x), symbolPos.y, transform.position.z);
                    }
                    else
                    {
                        pos = startPos;
                    }
                    renderer.SetPosition(posIndex, new Vector3(pos.x, pos.y, transform.position.z));
                    posIndex++;
                }
                // Each cell contributes its symbol's centre.
                pos = symbolPos;
                renderer.SetPosition(posIndex, new Vector3(pos.x, pos.y, transform.position.z));
                posIndex++;

                // After the last cell, a point at its right edge is added, filling the final slot
                // counted in positionCount.
                if (i + 1 == indexList.Count)
                {
                    pos = new Vector3(symbolPos.x + (0.5f * symbolSize.x), symbolPos.y, transform.position.z);
                    renderer.SetPosition(posIndex, new Vector3(pos.x, pos.y, transform.position.z));
                }
            }

            // Marks the item as drawn, so Draw skips it until Clear runs.
            paylineItem.isIdle = false;
            paylineItem.lines.Add(renderer);
        }

        /** <summary> 라인 그리는 타입 </summary> */
        public void SetPaylinesType(PaylinesType type) { m_PaylinesType = type; }
        public PaylinesType GetPaylinesType() { return m_PaylinesType; }

        /** <summary>그려진 페이라인 제거</summary> */
        public void Clear()
        {
            // Every payline item is reset, not just the ones drawn, so Clear is safe to call when
            // nothing is shown.
            foreach (KeyValuePair<int, PaylineItem> pair in m_ActivatedPaylineDic)
            {
                PaylineItem item = pair.Value;
                item.isIdle = true;

                for (int index = 0; index < item.lines.Count; index++)
                {
                    LineRenderer line = item.lines[index];
                    // Only renderers whose GameObject is active in the hierarchy go back to the
                    // pool; inactive ones are just dropped from the list.
                    if (line.gameObject.activeInHierarchy) m_ObjectPool.Return(line);
                }

                item.lines.Clear();
            }

            // Emptying the cache makes the next DrawBox take fresh renderers and place them at the
            // symbols' current positions.
            m_BoxPaylineDic.Clear();
        }

        private void OnDestroy()
        {
            try
            {
                // Any exception from releasing the pool is swallowed; for example, a
                // NullReferenceException when Init never ran and m_ObjectPool is still null.
                m_ObjectPool.Release();
            }
            catch (Exception)
            {

            }
        }

        /** <summary>심볼간 연결 라인 타입</summary> */
        private enum LineType
        {
            CENTER,
            EDGE,
            HARMONY,
        }

        /** <summary>페이라인 타입</summary> */
        public enum PaylinesType
        {
            Line,                                   // 라인 형태
            Box,                                    // 박스 그리기 (릴 개수만큼)
            BoxOnlyHit,                             // 박스 그리기 (적중 심볼만큼)
            BoxAndCenterLine,                       // 박스 & 중앙 라인 그리기 (릴 개수만큼)
            BoxAndCenterLineOnlyHit,                // 박스 & 중앙 라인 그리기 (적중 심볼만큼)
            BoxAndEdgeLine,                         // 박스 & 모서리 라인 (릴 개수만큼)
            BoxAndEdgeLineOnlyHit,                  // 박스 & 모서리 라인 (적중 심볼만큼)
            BoxAndHarmonyLine,                      // 박스 & 조화 라인 (릴 개수만큼)
        }

        private class PaylineItem
        {
            /// <summary>
            /// True when this payline has not been drawn since the last Clear in a mode that marks
            /// it drawn.
            /// </summary>
            public bool isIdle;
            public List<LineRenderer> lines;
        }
    }
}
