namespace Game.Main.Event {
    /// <summary>
    /// Window event keys; they are mutable static strings, so they are read at use time rather than
    /// baked into callers.
    /// </summary>
    public class ViewEvent {

		public ViewEvent ()
		{
		}

		/// <summary>
		/// 打开窗口
		/// </summary>
		public static string VIEW_OPEN = "view.open";
		/// <summary>
		/// 关闭窗口
		/// </summary>
		public static string CLOSE = "view.close";
		/// <summary>
		/// A关卡view点中一个模型
		/// </summary>
		public static string MODELA_SELECTED = "view.modela_selected";
		/// <summary>
		/// B关卡view点中一个模型
		/// </summary>
		public static string MODELB_SELECTED = "view.modelb_selected";
		/// <summary>
		/// C关卡view点中一个模型
		/// </summary>
		public static string MODELC_SELECTED = "view.modelc_selected";
		/// <summary>
		/// 打开设置界面
		/// </summary>
		public static string SETTING_VIEW_OPEN = "view.setting_view_open";
		/// <summary>
		/// 关闭设置界面
		/// </summary>
		public static string SETTING_VIEW_CLOSE = "view.setting_view_close";
		/// <summary>
		/// 关闭LevelInfoView
		/// </summary>
		public static string LEVEL_INFO_VIEW_CLOSE = "view.level_info_view_close";
		
	}

}
