/*
 * Unity physics layer numbers, 0 to 31, not bit masks; a mask needs 1 << value.
 */
namespace Game.Const
{
    public class LayerConst 
    {
        /// <summary>
        /// 5 is Unity's built-in UI layer.
        /// </summary>
        public const int UI = 5;
        public const int GROUND = 8;
        public const int ITEM = 9;
        public const int PLATFORM = 11;
        public const int PLATFORM_CHECK_AREA = 12;
        public const int STORAGE_BOX = 13;
        public const int STORAGE_BOX_ITEM = 14;
        public const int STORAGE_BOX_BTN = 15;
        public const int THUNDER = 16;
        public const int EAT_AREA = 17;
        public const int WHEEL = 18;
        public const int WHEEL_ITEM = 19;
    }
}
