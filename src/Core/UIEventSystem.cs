/*
 * A per-GameObject EventTrigger that callers attach on demand and fill with pointer and UI event
 * callbacks. Get returns the existing component or adds one, AddEventListener appends an entry,
 * and ClearEvents empties the entry list.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Game.Core
{
    public class UIEventSystem : EventTrigger
    {
        public delegate void VoidDelegate(GameObject go);

        static public UIEventSystem Get(GameObject go)
        {
            UIEventSystem listener = go.GetComponent<UIEventSystem>();
            // Repeated calls on the same object share one component.
            if (listener == null) listener = go.AddComponent<UIEventSystem>();
            return listener;
        }
        /// <summary>
        /// 清除所有注册的事件
        /// </summary>
        /// <param name="go"></param>
        static public void ClearEvents(GameObject go)
        {
            var listener = go.GetComponent<UIEventSystem>();
            // Does nothing without the component, and leaves the component attached.
            if (listener != null) listener.triggers.Clear();
        }

        /// <summary>
        /// 鼠标事件监听
        /// </summary>
        /// <param name="evtType">事件类型</param>
        /// <param name="callBack">回调函数</param>
        public void AddEventListener(EventTriggerType evtType,UnityAction<BaseEventData> callBack) {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = evtType;
            entry.callback.AddListener(callBack);

            // The list can be null, so it is created on first use; every added entry is invoked,
            // even for a repeated event type.
            if (this.triggers == null) {
                this.triggers = new List<EventTrigger.Entry>();
            }
            this.triggers.Add(entry);
        }
    }
}
