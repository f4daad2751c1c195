/*
 * A sprite item with no behaviour beyond SpriteItem's own.
 */
using UnityEngine;

namespace Game.Component.Item
{
    public class MeatItem : SpriteItem
    {

    }
}
