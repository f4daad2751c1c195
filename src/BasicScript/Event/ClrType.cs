namespace BasicScript.Event
{
    /// <summary>
    /// What an item-control event does to its item.
    /// </summary>
    public enum ClrType
    {
        ANIM,
        DELETE,
        CREATE,
        CLEAR_ORDER,
        HIDE,
        SHOW,
        SCALE,
        ROTATION,
        COLOR,
    }
}
