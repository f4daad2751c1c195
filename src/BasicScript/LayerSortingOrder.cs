namespace BasicScript
{
    /// <summary>
    /// Unity layer indices set from code. HINT is the layer SceneController raycasts the wheel's
    /// buttons and items with (mask 1 &lt;&lt; 19).
    /// </summary>
    public enum LayerSortingOrder
    {
        HINT = 19,
        WHEEL_ITEM = 19,
    }
}
