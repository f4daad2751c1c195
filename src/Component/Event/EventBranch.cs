/*
 * Picks one of two lists of event ids by testing a scene item, fires the chosen list as an
 * activation request, then ends. Branch 1 is taken when the test passes and branch 2 otherwise.
 * The test is either whether the item at itemIndex is playing the named animation or whether that
 * item exists. Both id lists are split from config strings in Awake.
 */
using UnityEngine;

using BasicScript.Event;

using Game.Core;
using Game.Manager;
using Game.Const;
using Game.Main.View.Scene;

namespace Game.Component.Event
{
    public class EventBranch : MapEvent
    {
        public EventBranchConfig.BranchType type;
        public int itemIndex ;
        public string animName;
        public int[] branch_1;
        public int[] branch_2;

        public override MapEventType eventType {
            get { return MapEventType.BRANCH; }
        }
        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventBranchConfig>();
            ParseConfigData(config);
            this.type = config.type;
            this.itemIndex = config.itemIndex;
            this.animName = config.animName;
            this.branch_1 = config.SplitIds(config.branch_1);
            this.branch_2 = config.SplitIds(config.branch_2);
        }

        public override void Active()
        {
            if(state == EventState.WAIT)
            {
                StopEventsWhenActive();
                this.state = EventState.PLAYING;

                // A type that matches neither case fires no branch, but the event still ends, so
                // its activeEvtsWhenEnd ids still run.
                if(type == EventBranchConfig.BranchType.ITEM_ANIM)
                {
                    if(Singleton<Scene>.Instance.isItemAnim(itemIndex, animName))
                    {
                        GlobalEventSystem.Fire(new BaseEvent("game.active_evt", branch_1));
                    }
                    else
                    {
                        GlobalEventSystem.Fire(new BaseEvent("game.active_evt", branch_2));
                    }
                }
                else if(type == EventBranchConfig.BranchType.ITEM_EXIST)
                {
                    if(Singleton<Scene>.Instance.isItemExist(itemIndex))
                    {
                        GlobalEventSystem.Fire(new BaseEvent("game.active_evt", branch_1));
                    }
                    else
                    {
                        GlobalEventSystem.Fire(new BaseEvent("game.active_evt", branch_2));
                    }
                }

                // End runs after the branch request, so the chosen branch's "game.active_evt" goes
                // out before this event's own end notifications.
                this.End();
            }
            
        }
    }
}
