namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventGroupEvent: the ids it activates and waits for.
    /// </summary>
    public class EventGroupEventConfig : MapEventConfig
    {
        public string groupIds = string.Empty;
    }
}
