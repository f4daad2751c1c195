// Stand-in for Unity (UnityEngine.EventSystems.EventTrigger): written for this project; not Unity's code.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>Kinds of EventTrigger entries (Unity's numbering).</summary>
    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5,
        BeginDrag = 13, EndDrag = 14
    }

    /// <summary>Receives every pointer event and calls the entries registered for its kind.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
        IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>The event a callback gets.</summary>
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        /// <summary>One registered callback and the kind of event it listens to.</summary>
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> delegates;

        /// <summary>The entries (created empty on first read).</summary>
        public List<Entry> triggers
        {
            get { if (delegates == null) delegates = new List<Entry>(); return delegates; }
            set => delegates = value;
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            // Count is read each time: a callback may clear the list.
            for (int i = 0; i < triggers.Count; i++)
            {
                Entry e = triggers[i];
                if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
    }
}
