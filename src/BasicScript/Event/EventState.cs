namespace BasicScript.Event
{
    /// <summary>
    /// Map event state. WAIT is the default, so a fresh event can be activated.
    /// </summary>
    public enum EventState
    {
        WAIT = 0,
        PLAYING,
    }
}
