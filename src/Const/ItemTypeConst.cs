namespace Game.Const
{
  // 物件类型
  public class ItemTypeConst
  {
    public const int ANIMAL = 0;
    /// <summary>
    /// The sun/moon item's data.type: 2 starts with the sun up, 3 with the moon up.
    /// </summary>
    public const int SUN = 2;
    public const int MOON = 3;
    public const int SMALL_ANIM = 7;
    public const int MIDDLE_ANIM = 8;
    public const int BIG_ANIM = 9;
    /// <summary>
    /// A torch is lit at BONFIRE_2 and, when dropped, triggers BONFIRE_1.
    /// </summary>
    public const int BONFIRE_1 = 10;
    public const int BONFIRE_2 = 11;
    public const int MOUNTAIN_ROCK = 12;
    public const int BONE = 13;
  }
}
