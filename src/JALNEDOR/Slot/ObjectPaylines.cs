/*
 * Marks a payline by placing pooled copies of m_TargetObject on its symbols. Init creates one
 * PaylineItem per payline and sizes the pool to the reel count times the active symbol count of
 * reel 0. Draw maps each position index of a line to a reel and a row. It reuses a marker already
 * on that cell or takes one from the pool, and records the marker under the line. Clear returns
 * markers that are active to the pool, empties the records and forgets the cells.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{

    public class ObjectPaylines : MonoBehaviour, IPaylines
    {
        [SerializeField]
        private GameObject m_TargetObject;
        private ObjectPool<Transform> m_ObjectPool;
        private List<List<int>> m_PaylineList;
        private ReelController m_ReelController;
        private Dictionary<Vector2, Transform> m_ObjectDic;
        /// <summary>
        /// PaylineItem is a struct, but its lines list is shared by reference. Changes to
        /// item.lines through a copy change the list stored here.
        /// </summary>
        private Dictionary<int, PaylineItem> m_ActivatedPaylineDic;

        private struct PaylineItem
        {
            public bool isIdle;
            public List<Transform> lines;
        }

        public void Init(ReelController reelController, List<List<int>> paylineList)
        {
            // This counts cells, not rows. For example, 5 reels with 3 active symbols each give a
            // pool size of 15.
            int rowCount = reelController.GetCount() * reelController.GetReel(0).activeSymbolCount;
            m_ReelController = reelController;
            m_PaylineList = paylineList;
            m_ObjectDic = new Dictionary<Vector2, Transform>();
            m_ActivatedPaylineDic = new Dictionary<int, PaylineItem>();
            for (int i = 0; i < paylineList.Count; i++)
            {
                PaylineItem item = new PaylineItem();
                item.isIdle = true;
                item.lines = new List<Transform>();

                m_ActivatedPaylineDic.Add(i, item);
            }

            m_ObjectPool = new ObjectPool<Transform>(
                rowCount,
                () => Instantiate(m_TargetObject.GetComponent<Transform>()),
                true);
        }

        public void Draw(int lineIndex, int length, bool clear = true)
        {
            // With clear false, earlier lines stay drawn, and a cell shared with them reuses its
            // existing marker.
            if (clear) Clear();

            if (!m_ActivatedPaylineDic.ContainsKey(lineIndex))
                return;

            PaylineItem item = m_ActivatedPaylineDic[lineIndex];
            if (!item.isIdle)
                return;


            int reelCount = m_ReelController.GetCount();
            // length limits how many entries from the start of the payline are marked. For
            // example, 3 marks only the first three positions.
            for (int i = 0; i < length; i++)
            {
                var posIndex = m_PaylineList[lineIndex][i];

                // Position indices run row by row. With 5 reels, index 7 maps to reel 2, row 1.
                var reelIndex = posIndex % reelCount;
                var rowIndex = posIndex / reelCount;

                var reel = m_ReelController.GetReel(reelIndex);
                var symbol = reel.GetSymbol(rowIndex, false);
                var symbolSize = reel.symbolSize;

                var symbolPos = symbol.transform.position;

                Transform t = null;
                Vector2 p = new Vector2(reelIndex, rowIndex);
                if (m_ObjectDic.ContainsKey(p))
                {
                    t = m_ObjectDic[p];
                }
                else
                {
                    t = m_ObjectPool.Get();
                    // The marker is parented without keeping its world position. Only x and y are
                    // then taken from the symbol, and the marker keeps its own z.
                    t.SetParent(transform, false);
                    var pos = symbol.transform.position;
                    t.position = new Vector3(pos.x, pos.y, t.position.z);
                    m_ObjectDic.Add(p, t);
                }

                item.lines.Add(t);
            }
        }

        public void Clear()
        {
            foreach (var line in m_ActivatedPaylineDic)
            {
                var value = line.Value;

                value.isIdle = true;

                for (int i = 0; i < value.lines.Count; i++)
                {
                    var t = value.lines[i];
                    if (t.gameObject.activeInHierarchy)
                        m_ObjectPool.Return(t);
                }

                value.lines.Clear();
            }

            m_ObjectDic.Clear();
        }

        private void OnDestroy()
        {
            // If Init never ran, m_ObjectPool is null, and that exception is swallowed along with
            // any thrown by Release.
            try
            {
                m_ObjectPool.Release();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
