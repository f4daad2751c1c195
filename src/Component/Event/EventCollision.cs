/*
 * Waits for a collision involving two items given by index. Active only arms the event by setting
 * PLAYING; the public OnCollision then stops the listed events and ends it.
 */
using UnityEngine;

using BasicScript.Event;
using Game.Component.Item;

namespace Game.Component.Event
{
    public class EventCollision : MapEvent
    {
        public int itemIndex ;  
        public int collItemIndex; 

        public override MapEventType eventType {
            get { return MapEventType.COLLISION; }
        }
        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventCollisionConfig>();
            ParseConfigData(config);
            this.itemIndex = config.itemIndex;
            this.collItemIndex = config.collItemIndex;
        }

        public override void Active()
        {
            if(state == EventState.WAIT)
            {
                state = EventState.PLAYING;
            }
        }

        /// <summary>
        /// The state is not checked here, so a call while waiting still ends the event and fires
        /// its end notifications.
        /// </summary>
        public void OnCollision()
        {
            StopEventsWhenActive();
            this.End();
        }
    }
}
