/*
 * Forwards pointer enter, exit, down, up and click events that a list item receives to its owning
 * ListView, tagged with the item's index. SetListView must be called before any event is
 * forwarded. Until then, or while delegates is null, events are dropped. Only the event types
 * listed in delegates are forwarded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace JALNEDOR.UI
{
    /// <summary>
    /// Pass through handler so EventTrigger events in grid/stup list view items are called 
    /// and routed back to ListView which forwards the messages to 
    /// the delegate who created to ListView who actually cares about them.
    /// </summary>
    public class ListEventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [System.Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }
    
        /// <summary>
        /// This is a public field, so Unity serializes it and it can be edited in the Inspector.
        /// </summary>
        public List<ListViewEventTriggerType> delegates;
    
        private ListView listView_;
        private int index_;
    
        protected ListEventTrigger() { }
        public int index { get { return index_; } }
        /// <summary>
        /// Binds the item to its ListView and records the index that is passed along with every
        /// forwarded event.
        /// </summary>
        public void SetListView(ListView listView, int i)
        {
            listView_ = listView;
            index_ = i;
        }
        private void Execute(ListViewEventTriggerType id, BaseEventData eventData)
        {
            if (delegates != null && listView_ != null)
            {
                for (int i = 0, imax = delegates.Count; i < imax; i++)
                {
                    ListViewEventTriggerType listViewEventTriggerType = delegates[i];
                    // There is no break after a match, so an id listed twice produces two
                    // ExcuteTriggerEvent calls.
                    if (listViewEventTriggerType == id)
                    {
                        listView_.ExcuteTriggerEvent(index, listViewEventTriggerType, eventData);
                    }
                }
            }
        }
        /// <summary>
        /// Each handler maps Unity's pointer callback to the matching ListViewEventTriggerType. The
        /// handlers are virtual so subclasses can override them.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            Execute(ListViewEventTriggerType.PointerEnter, eventData);
        }
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            Execute(ListViewEventTriggerType.PointerExit, eventData);
        }
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Execute(ListViewEventTriggerType.PointerDown, eventData);
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Execute(ListViewEventTriggerType.PointerUp, eventData);
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Execute(ListViewEventTriggerType.PointerClick, eventData);
        }
    }
}
