/*
 * Broadcasts a "game.shake_item" request carrying itemIndex and the shake flag when activated,
 * then ends in the same call. Both values are read in Awake from the config component on the same
 * object.
 */
using UnityEngine;

using BasicScript.Event;
using Game.Core;

namespace Game.Component.Event
{
    public class EventShake : MapEvent
    {
        public int itemIndex;
        public bool isShake;



        public override MapEventType eventType {
            get { return MapEventType.SHAKE; }
        }
        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventShakeConfig>();
            ParseConfigData(config);
            //init values
            this.itemIndex = config.itemIndex;
            this.isShake = config.isShake;
        }

        public override void Active()
        {
            if(state == EventState.WAIT)
            {
                StopEventsWhenActive();
                // Going to PLAYING and back to WAIT inside End in one call lets the same event be
                // triggered again.
                this.state = EventState.PLAYING;

                GlobalEventSystem.Fire(new BaseEvent("game.shake_item", new object[]{this.itemIndex, this.isShake}));
                this.End();
            }
        }
    }
}
