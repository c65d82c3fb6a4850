using System.Collections.Generic;
using UnityEngine;

namespace Caltador.UI
{
    /// <summary>
    /// A vertical table of cells over tableData. The first cell found under this object is the
    /// template; UpdateContents makes or reuses one cell a row, stacked downwards by the height of
    /// each row, and hides the cells left over.
    /// </summary>
    public class TableViewController<T> : MonoBehaviour
    {
        public List<T> tableData { get; set; }

        TableViewCell<T> m_CellTemplate;
        List<TableViewCell<T>> m_Cells = new List<TableViewCell<T>>();

        protected virtual void Start()
        {
        }

        protected virtual float CellHeightAtIndex(int index)
        {
            return 0f;
        }

        public void UpdateContents()
        {
            if (m_CellTemplate == null)
            {
                m_CellTemplate = GetComponentInChildren<TableViewCell<T>>(true);
                m_CellTemplate.gameObject.SetActive(false);
            }

            int count = (tableData == null) ? 0 : tableData.Count;
            float y = 0f;
            for (int i = 0; i < count; i++)
            {
                if (i >= m_Cells.Count)
                {
                    m_Cells.Add(Instantiate(m_CellTemplate.gameObject, m_CellTemplate.transform.parent).GetComponent<TableViewCell<T>>());
                }

                TableViewCell<T> cell = m_Cells[i];
                cell.transform.localPosition = new Vector3(0f, -y, 0f);
                cell.DataIndex = i;
                cell.gameObject.SetActive(true);
                cell.UpdateContent(tableData[i]);
                y += CellHeightAtIndex(i);
            }

            for (int i = count; i < m_Cells.Count; i++)
            {
                m_Cells[i].gameObject.SetActive(false);
            }
        }
    }
}
