namespace BasicScript.Event
{
    /// <summary>
    /// Kind of a map event.
    /// </summary>
    public enum MapEventType
    {
        NONE,
        AUDIO,
        BLACK_SCREEN,
        BRANCH,
        CLR_CAMERA,
        CLR_ITEM,
        COLLISION,
        GROUP_EVENT,
        MOVE,
        SHAKE,
    }
}
