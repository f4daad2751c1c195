/*
 * Numeric codes stored in an item's data.scriptType that say which behaviour script drives it; the
 * code in this document tests TREE and BONFIRE.
 */
namespace Game.Const
{
  // 物件脚本类型
  public class ItemScriptTypeConst
  {
    public const int DEFAULT = 0;
    public const int SPINE = 1;
    public const int SPRITE = 2;
    public const int SUN_MOON = 3;
    public const int BEE = 4;
    public const int CLOUD = 5;
    /// <summary>
    /// ThunderBehaviour and TorchItem cast any item with this code to TreeItem, so only TreeItem
    /// objects may carry it.
    /// </summary>
    public const int TREE = 6;
    public const int ANIMAL = 7;
    public const int STAR = 8;
    public const int BONFIRE = 9;
    public const int TORCH = 10;
    public const int MEAT = 11;
    public const int TREE_HOLE = 12;
    public const int WOOD = 13;
    public const int MOUNTAIN_ROCK = 14;
    public const int ICE = 15;
    public const int BIRD_NEST = 16;
  }
}
