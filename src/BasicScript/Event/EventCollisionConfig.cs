namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventCollision: the two items whose meeting ends the event.
    /// </summary>
    public class EventCollisionConfig : MapEventConfig
    {
        public int itemIndex;
        public int collItemIndex;
    }
}
