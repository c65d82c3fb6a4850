/*
 * Base popup component that leaves closing and block-today state to the PopupManager singleton.
 */
using UnityEngine;

namespace JALNEDOR.Popup
{
    [RequireComponent(typeof(RectTransform))]
    public class Popup : MonoBehaviour
    {
        string m_id;
        /// <summary>
        /// The ID can be set only once: after it is non-empty, later assignments are ignored.
        /// </summary>
        public string ID { get { return m_id; } set { if (string.IsNullOrEmpty(m_id)) m_id = value; } }
        
        public virtual void Init() { }

        public virtual void Close()
        {
            GameObjectSingleton<PopupManager>.Instance.Close(this);
        }

        protected void SetBlockToday(bool value)
        {
            GameObjectSingleton<PopupManager>.Instance.SetBlockToday(ID, value);
        }
    }
}
