namespace Game.Core
{
    /// <summary>
    /// Process-wide event bus. It wraps one EventObject, so it has the same rules: a handler is held
    /// at most once per name, and Fire calls a copy of the list at once.
    /// </summary>
    public static class GlobalEventSystem
    {
        private static EventObject events = new EventObject("GlobalEventSystem");

        public static bool Bind(string eventName, EventObjectHandler handler)
        {
            return events.Bind(eventName, handler);
        }

        public static bool UnBind(string eventName, EventObjectHandler handler)
        {
            return events.UnBind(eventName, handler);
        }

        public static bool Fire(BaseEvent evt)
        {
            return events.Fire(evt);
        }
    }
}
