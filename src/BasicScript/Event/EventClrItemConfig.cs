using UnityEngine;

namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventClrItem: the action and the values it applies to one item.
    /// </summary>
    public class EventClrItemConfig : MapEventConfig
    {
        public ClrType clrType;
        public int itemIndex;
        public int itemId;
        public string animName = string.Empty;
        public bool isLoop;
        public Transform target;
        public Vector2 scale;
        public Vector3 rotation;
        public Color color;
    }
}
