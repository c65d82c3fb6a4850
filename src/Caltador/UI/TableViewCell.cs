using UnityEngine;

namespace Caltador.UI
{
    /// <summary>
    /// One row of a TableViewController; DataIndex is the row of tableData it shows now (cells are
    /// reused when the data changes).
    /// </summary>
    public class TableViewCell<T> : MonoBehaviour
    {
        public int DataIndex { get; set; }

        public virtual void UpdateContent(T itemData)
        {
        }
    }
}
