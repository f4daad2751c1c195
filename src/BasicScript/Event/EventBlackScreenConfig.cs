namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventBlackScreen: show or hide the black mask.
    /// </summary>
    public class EventBlackScreenConfig : MapEventConfig
    {
        public bool isShow;
    }
}
