/*
 * A named-event hub that other classes inherit from. It keeps a Hashtable mapping each event name
 * to a synchronized ArrayList of handlers. Bind adds a handler at most once per name, and UnBind
 * removes it. Fire calls a snapshot of the list and stamps itself as the event's sender.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.Core
{
	public class EventObject : IEventObject, IObject
	{
		private Hashtable events;
		private String name;

		public EventObject() : this("EventObject"){ }
		public EventObject(string name)
		{
			this.name = name;
			events = new Hashtable();
		}


		/// <summary>
		/// 绑定事件监听
		/// </summary>
		/// <returns><c>true</c>, if bind was added, <c>false</c> otherwise.</returns>
		public virtual bool Bind(string eventName, EventObjectHandler handler)
		{
			if (!events.ContainsKey(eventName))
			{
				// Each name gets its list on first Bind, and the key is never removed afterwards.
				events.Add(eventName, ArrayList.Synchronized( new ArrayList()));
			}
			ArrayList list = events[eventName] as ArrayList;
			// Delegates compare by target and method, so binding the same instance method twice is
			// rejected and returns false.
			if (!list.Contains(handler)) {
				list.Add(handler);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 取消事件监听
		/// </summary>
		/// <returns><c>true</c>, if bin was uned, <c>false</c> otherwise.</returns>
		public virtual bool UnBind(string eventName, EventObjectHandler handler)
		{
			if (events.ContainsKey(eventName))
			{
				ArrayList eventHandlerList = events[eventName] as ArrayList;
				// Removes the first match only; false when the name or handler is unknown.
				int index = eventHandlerList.IndexOf(handler);
				if (index > -1)
				{
					eventHandlerList.RemoveAt(index);
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// 传播事件
		/// </summary>
		/// <returns><c>true</c>, if was fired, <c>false</c> otherwise.</returns>
		public virtual bool Fire(BaseEvent evt)
		{
			EventObjectHandler handler;
			String eventName = evt.EventName;
			if (!events.ContainsKey(eventName)) return false;

			// Iterates a copy, so handlers that Bind or UnBind during dispatch change only later
			// Fire calls.
			ArrayList evHandlerList = (events[eventName] as ArrayList).Clone() as ArrayList;
			int listLength = evHandlerList.Count;
			evt.sender = this;

			for(int i=0; i<listLength; i++) 
			{
				handler = evHandlerList[i] as EventObjectHandler;

                // An exception thrown by a handler propagates out of Fire and skips the remaining
                // handlers.
                handler(evt);
			}
			handler = null;

			return true;
		}
		/// <summary>
		/// 是否有绑定事件
		/// </summary>
		/// <returns><c>true</c>, if has was ied, <c>false</c> otherwise.</returns>
		public virtual bool HasEvent(string eventName)
		{
			// Stays true after every handler has been unbound, since keys are never removed.
			return events.ContainsKey(eventName);
		}


		public virtual String Name
		{
			get { return name; }
		}

		public virtual void Init()
		{
		}

		public virtual void Destroy()
		{
			// The table is nulled, so Bind, UnBind, Fire and HasEvent must not be called
			// afterwards.
			events.Clear();
			events = null;
			name = null;
		}
	}
}
