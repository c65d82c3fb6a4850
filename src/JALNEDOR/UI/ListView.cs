using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNEDOR.UI
{
    /// <summary>
    /// A horizontal list of items inside a ScrollRect. Items are added whole (AddMultiItem), or made
    /// from the single item template, one per row (SetSingleItemNumber, which raises
    /// onActiveSingleItem for each row). Jump and Move scroll so that an item comes first.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ListView : MonoBehaviour
    {
        public enum Pivot
        {
            DEFAULT
        }

        [Serializable]
        public class SingleItemEvent : UnityEvent<int, GameObject> { }

        [SerializeField]
        RectTransform m_Content;
        [SerializeField]
        RectTransform m_SingleItem;

        public SingleItemEvent onActiveSingleItem = new SingleItemEvent();
        public Action<int, GameObject, ListViewEventTriggerType, BaseEventData> onTriggerEvent;

        List<RectTransform> m_Items = new List<RectTransform>();

        public int Count()
        {
            return m_Items.Count;
        }

        public RectTransform GetItem(int index)
        {
            return m_Items[index];
        }

        public void AddMultiItem(RectTransform item)
        {
            item.SetParent(m_Content, false);
            item.localPosition = new Vector3(ItemX(m_Items.Count), 0f, 0f);

            ListEventTrigger trigger = item.GetComponent<ListEventTrigger>();
            if (trigger != null)
            {
                trigger.SetListView(this, m_Items.Count);
            }
            m_Items.Add(item);
        }

        /// <summary>
        /// Rows beyond the count are removed; each row is made from the template and handed to
        /// onActiveSingleItem.
        /// </summary>
        public void SetSingleItemNumber(int count)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                Destroy(m_Items[i].gameObject);
            }
            m_Items.Clear();
            m_SingleItem.gameObject.SetActive(false);

            for (int i = 0; i < count; i++)
            {
                RectTransform item = Instantiate(m_SingleItem.gameObject).GetComponent<RectTransform>();
                item.gameObject.SetActive(true);
                AddMultiItem(item);
                onActiveSingleItem.Invoke(i, item.gameObject);
            }
        }

        public void ExcuteTriggerEvent(int index, ListViewEventTriggerType type, BaseEventData eventData)
        {
            if (onTriggerEvent != null)
            {
                onTriggerEvent(index, m_Items[index].gameObject, type, eventData);
            }
        }

        public void JumpToFirst()
        {
            JumpTo(0);
        }

        public void JumpTo(int index, Pivot pivot = Pivot.DEFAULT)
        {
            m_Content.DOKill();
            m_Content.localPosition = new Vector3(-ItemX(Clamp(index)), 0f, 0f);
        }

        public void MoveTo(int index, float duration = 0.3f, Pivot pivot = Pivot.DEFAULT)
        {
            m_Content.DOKill();
            m_Content.DOLocalMoveX(-ItemX(Clamp(index)), duration);
        }

        int Clamp(int index)
        {
            return Mathf.Max(0, Mathf.Min(index, m_Items.Count - 1));
        }

        /// <summary>
        /// Items sit side by side: an item starts where the widths of the ones before it end.
        /// </summary>
        float ItemX(int index)
        {
            float x = 0f;
            for (int i = 0; i < index && i < m_Items.Count; i++)
            {
                x += m_Items[i].rect.width;
            }
            return x;
        }
    }
}
