/*
 * Applies one configured change to a scene item when activated. ANIM plays an animation on the
 * referenced item directly. The other types broadcast a remove, create, hide, show, scale,
 * rotation or colour request keyed by itemIndex through the global event system. The ANIM, DELETE,
 * HIDE, SHOW, SCALE, ROTATION and COLOR branches each call End in the same call. Settings are
 * copied in Awake from the config component on the same object.
 */
using UnityEngine;

using BasicScript.Event;
using Game.Core;
using Game.Main.Model.Scene;
using Game.Component.Item;

namespace Game.Component.Event
{
    public class EventClrItem : MapEvent
    {
        public ClrType clrType;
        public int itemIndex ;
        public int itemId;
        /// <summary>
        /// Not copied from config in Awake. ANIM calls it directly, so it has to be assigned before
        /// this event is activated with that type.
        /// </summary>
        public BaseItem item;
        public string animName;
        public bool isLoop;
        public Transform target;
        public Vector2 scale;
        public Vector3 rotation;
        public Color color;

        public override MapEventType eventType {
            get { return MapEventType.CLR_ITEM; }
        }
        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventClrItemConfig>();
            ParseConfigData(config);
            this.clrType = config.clrType;
            this.itemIndex = config.itemIndex;
            this.itemId = config.itemId;
            this.animName = config.animName;
            this.isLoop = config.isLoop;
            this.target = config.target;
            this.scale = config.scale;
            this.rotation = config.rotation;
            this.color = config.color;
        }

        public override void Active()
        {
            if(state == EventState.WAIT)
            {
                StopEventsWhenActive();

                if(clrType == ClrType.ANIM)
                {
                    // Only this branch acts on the item object; every other branch addresses the
                    // item by itemIndex through a message.
                    item.PlayAnimation(animName, isLoop);
                    End();
                }
                else if(clrType == ClrType.DELETE)
                {
                    GlobalEventSystem.Fire(new BaseEvent("game.remove_item", itemIndex));
                    End();
                }
                else if(clrType == ClrType.CREATE)
                {
                    // The payload carries the item id, index, target position and this event's id.
                    // End is not called in this branch.
                    GlobalEventSystem.Fire(new BaseEvent("game.create_item", new object[]{itemId, itemIndex, target.position, eventId}));                  
                }
                else if(clrType == ClrType.CLEAR_ORDER)
                {
                }
                else if(clrType == ClrType.HIDE)
                {
                    // Payload order differs per message: hide and show put the flag first, while
                    // scale, rotation and colour put itemIndex first.
                    GlobalEventSystem.Fire(new BaseEvent("game.hide_show_item", new object[]{false, itemIndex}));
                    End();
                }
                else if(clrType == ClrType.SHOW)
                {
                    GlobalEventSystem.Fire(new BaseEvent("game.hide_show_item", new object[]{true, itemIndex}));
                    End();
                }
                else if(clrType == ClrType.SCALE)
                {
                    GlobalEventSystem.Fire(new BaseEvent("game.change_item_scale", new object[]{itemIndex, scale}));
                    End();
                }
                else if(clrType == ClrType.ROTATION)
                {
                    GlobalEventSystem.Fire(new BaseEvent("game.change_item_rotation", new object[]{itemIndex, rotation}));
                    End();
                }
                else if(clrType == ClrType.COLOR)
                {
                    GlobalEventSystem.Fire(new BaseEvent("game.change_item_color", new object[]{itemIndex, color}));
                    End();
                }
            }
        }
    }
}
