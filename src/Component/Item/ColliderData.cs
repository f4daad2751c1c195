/*
 * Pairs a 2D collider with the item that owns it, so a hit collider can lead back to its item.
 */
using UnityEngine;

namespace Game.Component.Item
{
    /// <summary>
    /// 碰撞物类型的物件数据
    /// </summary>
    public class ColliderData
    {
        public Collider2D coll;
        public BaseItem item;

        public ColliderData(Collider2D coll, BaseItem item)
        {
            this.coll = coll;
            this.item = item;
        }
    }
}
