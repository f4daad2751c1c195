using UnityEngine;

namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventMove: the item moved to target, optionally along a found path.
    /// </summary>
    public class EventMoveConfig : MapEventConfig
    {
        public int itemIndex;
        public Transform target;
        public bool useFindPath = true;
    }
}
