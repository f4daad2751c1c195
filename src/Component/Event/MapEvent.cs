/*
 * Base for scene events. Each event takes its id from its object name, reads shared options from a
 * config component, and moves between WAIT and PLAYING. Subclasses call StopEventsWhenActive when
 * activated and End when done. End returns to WAIT, requests the follow-up events and broadcasts
 * "game.event_end" with the id, which group events use to track members.
 */
using UnityEngine;
using BasicScript.Event;
using Game.Core;

namespace Game.Component.Event
{
    public abstract class MapEvent : MonoBehaviour
    {
        [HideInInspector]
        public int eventId;

        public bool isPassiveEvent;
        public int[] stopEvtsWhenActive;
        public int[] activeEvtsWhenEnd;

        protected EventState state;

        [HideInInspector]
        public virtual MapEventType eventType
        {
            get{return MapEventType.NONE;}
        }

        protected virtual void Awake ()
        {
            // An object named "Door.12" gets eventId 12. A name without a dot keeps id 0, and a
            // second part that is not an integer makes int.Parse throw.
            string [] arr = base.transform.name.Split(new char[]{'.'});
            if(arr.Length > 1)
            {
                eventId = int.Parse(arr[1]);
            }         
        }

        public void ParseConfigData(MapEventConfig config)
        {
            this.isPassiveEvent = config.isPassiveEvent;
            this.stopEvtsWhenActive = config.SplitIds(config.stopEvtsWhenActive);
            this.activeEvtsWhenEnd = config.SplitIds(config.activeEvtsWhenEnd);
        }

        public EventState GetState()
        {
            return this.state;
        }
        public void SetState(EventState state)
        {
            this.state = state;
        }
        public string GetName()
        {
            return base.gameObject.name;
        }

        public virtual void CheckBegin(int num) 
        {

        }

        public virtual void Begin()
        {

        }
        public virtual void CheckEnd()
        {
            
        }
        public virtual void End()
        {
            // The state goes back to WAIT before the follow-ups fire, so an event re-activated by
            // them can start again.
            this.state = EventState.WAIT;
            this.ActiveEventsWhenEnd();

            GlobalEventSystem.Fire(new BaseEvent("game.event_end", eventId));
        }
        public virtual void Active() 
        {

        }

        public void StopEventsWhenActive()
        {
            // A null or empty list fires nothing.
            if(stopEvtsWhenActive != null && stopEvtsWhenActive.Length > 0)
            {
                GlobalEventSystem.Fire(new BaseEvent("game.stop_evt", stopEvtsWhenActive));
            }
        }
        public void ActiveEventsWhenEnd()
        {
            if(activeEvtsWhenEnd != null && activeEvtsWhenEnd.Length > 0)
            {
                GlobalEventSystem.Fire(new BaseEvent("game.active_evt", activeEvtsWhenEnd));
            }
        }

        public virtual void Reset()
        {

        }
    }
}
