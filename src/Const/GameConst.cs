/*
 * Shared integer codes for click and drag events, layer indices, the camera far distance, and two
 * enums for mouse-check modes and origami directions.
 */
namespace Game.Const
{
    public class GameConst
	{
        public const int CLICK_EVT_CHANGE = 1;
        public const int CLICK_EVT_CHANGE_OTHER = 2;
        public const int CLICK_EVT_CREATE = 3;
        public const int CLICK_EVT_SHAKE = 4;

        public const int DRAG_EVT_ANIM = 1;

		public const int LAYER_SCENE = 0;
		public const int LAYER_FORE = 1;
		public const int LAYER_DIST = 2;

		public const float CAMERA_FAR = 25f;

		/// <summary>
		/// 鼠标检测类型
		/// </summary>
		public enum MouseCheckType
		{
			Scene,
			Origami
		}

		/// <summary>
		/// 折纸物方向
		/// </summary>
		public enum OrigamiDir
		{
			Up,
			Down,
			Left,
			Right,
			/// <summary>
			/// The four diagonal directions follow the four straight ones.
			/// </summary>
			UpLeft, UpRight, DownLeft, DownRight
		}
	}
}
