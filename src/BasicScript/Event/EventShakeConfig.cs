namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventShake: starts or stops the shake of one item.
    /// </summary>
    public class EventShakeConfig : MapEventConfig
    {
        public int itemIndex;
        public bool isShake;
    }
}
