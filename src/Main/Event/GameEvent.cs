namespace Game.Main.Event {
	/// <summary>
	/// Event name constants; the string values are the keys listeners match on, so changing one
	/// breaks any code that subscribes by the literal instead of the constant.
	/// </summary>
	public class GameEvent {
		/// <summary>
		/// start game
		/// </summary>
		public const string START_GAME = "game.start_game";
		/// <summary>
		/// 配置解析完毕
		/// </summary>
		public const string PARSE_CONFIG = "game.parse_config";
		/// <summary>
		/// 资源加载完毕
		/// </summary>
		public const string RESOURCE_LOADED = "game.resource_loaded";

		/// <summary>
		/// 激活evt
		/// </summary>
		public const string ACTIVE_EVT = "game.active_evt";
		/// <summary>
		/// 终止evt
		/// </summary>
		public const string STOP_EVT = "game.stop_evt";
		/// <summary>
		/// 移除item
		/// </summary>
		public const string REMOVE_ITEM = "game.remove_item";
		/// <summary>
		/// 创建item
		/// </summary>
		public const string CREATE_ITEM = "game.create_item";
		/// <summary>
		/// 改变item
		/// </summary>
		public const string CHANGE_ITEM = "game.change_item";
		/// <summary>
		/// 隐藏或显示item
		/// </summary>
		public const string HIDE_SHOW_ITEM = "game.hide_show_item";
		/// <summary>
		/// 缩放item
		/// </summary>
		public const string CHANGE_ITEM_SCALE = "game.change_item_scale";
		/// <summary>
		/// 翻转item
		/// </summary>
		public const string CHANGE_ITEM_ROTATION = "game.change_item_rotation";
		/// <summary>
		/// 改变item颜色
		/// </summary>
		public const string CHANGE_ITEM_COLOR = "game.change_item_color";
		/// <summary>
		/// 抖动item
		/// </summary>
		public const string SHAKE_ITEM = "game.shake_item";
		/// <summary>
		/// evt完毕 
		/// </summary>
		public const string EVENT_END = "game.event_end";
		/// <summary>
		/// 镜头位置改变
		/// </summary>
		public const string CAMERA_POS_CHANGED = "game.camera_pos_change";
		/// <summary>
		/// 改变场景灯光
		/// </summary>
		public const string CHANGE_LIGHT = "game.change_light";
		/// <summary>
		/// 火
		/// </summary>
		public const string FIRE_ITEM = "game.fire_item";
		/// <summary>
		/// 下雨
		/// </summary>
		public const string SHOW_RAIN = "game.show_rain";
		/// <summary>
		/// 改变折纸象形
		/// </summary>
		public const string UPDATE_ORIGAMI_DATA = "game.update_origami_data";
		/// <summary>
		/// 触发物体功能
		/// </summary>
		public const string TRIGGER_ITEM_EVT = "game.trigger_item_evt";

		/// <summary>
		/// Unlike its neighbours this value is spelled with the same word as the constant name, so
		/// a rename must keep both in step.
		/// </summary>
		public const string LOADING_VIEW_APPEAR = "game.loading_view_appear";
		/// <summary>
		/// 购买道具结果
		/// </summary>
		public const string PURCHASING_RESULT = "game.purchasing_result";
		/// <summary>
		/// 收据验证结果
		/// </summary>
		public const string VALIDATION = "game.validation";
	}
}
