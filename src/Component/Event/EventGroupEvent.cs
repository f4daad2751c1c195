/*
 * Waits until every event in a configured id group has ended, then ends itself. Active copies the
 * ids into a pending list and subscribes to "game.event_end". Each end notification removes its
 * id, and once the list is empty EndEvent unsubscribes and ends.
 */
using UnityEngine;
using System.Collections.Generic;

using BasicScript.Event;
using Game.Core;

namespace Game.Component.Event
{
    public class EventGroupEvent : MapEvent
    {
        public int[] groupIds;

        /// <summary>
        /// Ids still to finish. A duplicated id needs one end notification per copy, since Remove
        /// drops only one copy at a time.
        /// </summary>
        private List<int> ids;

        public override MapEventType eventType {
            get { return MapEventType.GROUP_EVENT; }
        }
        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventGroupEventConfig>();
            ParseConfigData(config);
            this.groupIds = config.SplitIds(config.groupIds);
        }

        public override void Active()
        {
            if(this.state == EventState.WAIT)
            {
                this.StopEventsWhenActive();
                this.state = EventState.PLAYING;
                this.ids = new List<int>();
                for(int i = 0; i < this.groupIds.Length; i++)
                {
                    this.ids.Add(this.groupIds[i]);
                }

                // An empty group ends at once without subscribing.
                if(this.ids.Count > 0)
                { 
                    GlobalEventSystem.Bind("game.event_end", OnEventEnd);
                }
                else
                {
                    this.EndEvent();
                }
            }
        }

        private void OnEventEnd(BaseEvent evt)
        {
            // The payload is the ending event's id as a boxed int, as MapEvent.End fires it. Ids
            // outside the group are ignored apart from the count check.
            int id = (int)evt.Parameters;
            if(this.ids.Contains(id))
            {
                this.ids.Remove(id);
            }

            if(this.ids.Count <= 0)
            {
                this.EndEvent();
            }
        }

        private void EndEvent()
        {
            // Unbinding comes before End because End fires "game.event_end" itself, which this
            // handler would otherwise receive.
            GlobalEventSystem.UnBind("game.event_end", OnEventEnd);
            this.End();
        }

        private void OnDestroy()
        {
            // Drops the subscription if the object is destroyed while still waiting.
            GlobalEventSystem.UnBind("game.event_end", OnEventEnd);
        }
    }
}
