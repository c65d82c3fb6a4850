using System;
using System.Collections.Generic;
using Caltador.Lobby;
using Caltador.Popup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Caltador.UI
{
    /// <summary>
    /// Sits on the horizontal scroll view of the membership cards: when a drag stops it snaps to
    /// the nearest card and reports its index; while the view moves it reports dragging.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectSnap : MonoBehaviour
    {
        [Serializable] public class ItemSelectedEvent : UnityEvent<int> { }

        public ItemSelectedEvent onItemSelected = new ItemSelectedEvent();
        public UnityEvent onItemDragging = new UnityEvent();

        private readonly List<MembershipItem> m_items = new List<MembershipItem>();
        private ScrollRect m_scrollRect;
        private bool m_moved;
        private bool m_dragging;
        private bool m_snapping;

        public IList<MembershipItem> membershipItems { get { return m_items; } }

        private void Awake()
        {
            m_scrollRect = GetComponent<ScrollRect>();
            m_scrollRect.onValueChanged.AddListener(OnScroll);
        }

        /// <summary>
        /// Takes the cards laid under the view's body (the scroll content) and shows the player's
        /// class, 1-based, without reporting it.
        /// </summary>
        public void Init(int myClass)
        {
            m_items.Clear();
            m_items.AddRange(transform.parent.GetComponentsInChildren<MembershipItem>());
            SnapTo(myClass - 1);
        }

        public void Clear()
        {
            foreach (var item in m_items)
            {
                Destroy(item.gameObject);
            }
            m_items.Clear();
        }

        /// <summary>
        /// Class ids start at 1, the card of class id is card id - 1.
        /// </summary>
        public void UpdateData(MembershipItemInfo info, MembershipMyInfo myInfo)
        {
            int index = info.id - 1;
            if (index >= 0 && index < m_items.Count)
            {
                m_items[index].UpdateData(info, myInfo);
            }
        }

        private void OnScroll(Vector2 pos)
        {
            if (m_snapping) return;
            m_moved = true;
            if (!m_dragging)
            {
                m_dragging = true;
                onItemDragging.Invoke();
            }
        }

        /// <summary>
        /// A frame without movement ends the drag: the nearest card is snapped to and selected.
        /// </summary>
        private void LateUpdate()
        {
            if (m_moved)
            {
                m_moved = false;
                return;
            }
            if (!m_dragging || m_items.Count == 0) return;
            m_dragging = false;
            int index = Mathf.RoundToInt(m_scrollRect.horizontalNormalizedPosition * (m_items.Count - 1));
            SnapTo(index);
            onItemSelected.Invoke(index);
        }

        private void SnapTo(int index)
        {
            if (m_items.Count < 2) return;
            m_snapping = true;
            m_scrollRect.horizontalNormalizedPosition = Mathf.Clamp01((float)index / (m_items.Count - 1));
            m_snapping = false;
        }
    }
}
