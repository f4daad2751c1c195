/*
 * Fixed z positions for the scene layers and for the selected item, storage box and wheel. The
 * storage box and wheel share -4.
 */
namespace Game.Const
{
  public class ZAxisConst
  {
    public const float FOR_LAYER = 0;
    public const float SCENE_LAYER = 10;
    public const float MID_LAYER_1 = 11;
    public const float MID_LAYER_2 = 12;
    public const float MID_LAYER_3 = 13;
    public const float MID_LAYER_4 = 14;
    public const float DIS_LAYER = 15;
    public const int SELECT_ITEM = -5;
    public const int STORAGE_BOX = -4;
    public const int WHEEL = -4;
  }
}
