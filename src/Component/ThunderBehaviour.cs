/*
 * Gives each tree that enters this trigger a 50% chance to start burning.
 */
using UnityEngine;
using Game.Component.Item;
using Game.Const;

namespace Game.Component
{
    public class ThunderBehaviour : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D collision)
        {
            BaseItem item = collision.GetComponent<BaseItem>();
            // The integer Random.Range(0, 100) returns 0 to 99, and 50 of those values are below
            // 50.
            if (item != null && item.data.scriptType == ItemScriptTypeConst.TREE && Random.Range(0, 100) < 50)
            {
                ((TreeItem)item).StartBurn();
            }
        }
    }
}
