/*
 * A named event with an optional parameter object that is sent through GlobalEventSystem. The name
 * identifies the event, and Parameters carries its data, such as the { bool, Transform } array
 * sent with "game.fire_item". Only sender is public and writable.
 */
using System;

namespace Game.Core
{
    /// <summary>
    /// 全局事件
    /// </summary>
    public class BaseEvent
    {
		public object sender;

        protected string eventName;
        /// <summary>
        /// Object here is System.Object through using System, the same type as object.
        /// </summary>
        protected Object parameters;

        /// <summary>
        /// 构造函数 
        /// <param name="eventName">表示参数样式为 eventName/parameters</param>
        /// </summary>
        public BaseEvent(string eventName)
            : this(eventName, null)
        {
        }

        /// <summary>
        /// Both constructors end here, and the name-only form passes null, so Parameters is null
        /// for such events.
        /// </summary>
        public BaseEvent(string eventName, Object parameters)
        {
            this.eventName = eventName;
            this.parameters = parameters;
        }

        public string EventName
        {
            get
            {
                return eventName;
            }
        }

        public Object Parameters
        {
            get
            {
                return parameters;
            }
        }
    }
}
