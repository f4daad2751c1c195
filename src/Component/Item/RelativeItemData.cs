/*
 * Links a related item with the transform that marks its place.
 */
using UnityEngine;

namespace Game.Component.Item
{
    /// <summary>
    /// 关联物件数据
    /// </summary>
    public class RelativeItemData
    {
        public BaseItem item;
        public Transform itemPos;
    }
}
