using UnityEngine;
using Game.Component.Item;

namespace Game.Component
{
    public class ThunderBehaviour : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D collision)
        {
            BaseItem item = collision.GetComponent<BaseItem>();
            // Script type 6 is TREE. A tree hit by thunder catches fire half the time.
            if (item != null && item.data.scriptType == 6 && Random.Range(0, 100) < 50)
            {
                ((TreeItem)item).StartBurn();
            }
        }
    }
}
