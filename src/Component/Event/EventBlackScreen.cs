/*
 * Shows or hides the UI manager's black mask when activated and ends in the same call; the show
 * flag is read in Awake from the config component on the same object.
 */
using UnityEngine;

using BasicScript.Event;

using Game.Core;
using Game.Manager;
using Game.Const;

namespace Game.Component.Event
{
    public class EventBlackScreen : MapEvent
    {
        public bool isShow;

        public override MapEventType eventType {
            get { return MapEventType.BLACK_SCREEN; }
        }
        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventBlackScreenConfig>();
            ParseConfigData(config);
            this.isShow = config.isShow;
        }

        public override void Active()
        {
            if(this.state == EventState.WAIT)
            {
                StopEventsWhenActive();
                this.state = EventState.PLAYING;

                // The mask's active state is set directly, so a hide event that runs after a show
                // event undoes it.
                Singleton<UIManager>.Instance.blackMask.gameObject.SetActive(this.isShow);         
                this.End();
            }
        }

    }
}
