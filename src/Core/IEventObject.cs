namespace Game.Core
{
    /// <summary>
    /// A named event hub: handlers bound per event name, fired synchronously.
    /// </summary>
    public interface IEventObject
    {
        bool Bind(string eventName, EventObjectHandler handler);

        bool UnBind(string eventName, EventObjectHandler handler);

        bool Fire(BaseEvent evt);

        bool HasEvent(string eventName);

        string Name { get; }
    }
}
