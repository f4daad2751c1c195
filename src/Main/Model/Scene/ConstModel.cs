using UnityEngine;

namespace Game.Main.Model.Scene {
	/// <summary>
	/// Plain config record with three linked ids.
	/// </summary>
	public class ComposeData {
		public int id1;
		public int id2;
		public int id3;
	}
	/// <summary>
	/// Config record for one triggered event; the meaning of its params depends on type and
	/// subType.
	/// </summary>
	public class EventData {
		public int id;
		// evt类型
		public byte type;
		// evt子类型
		public byte subType;
		// 触发evt几率
		public byte triggerProb;
		// 触发或结束evt类型
		public byte triggerType;
		public int param_1;
		public int[] param_2;
		public string param_3;
	}
    /// <summary>
    /// 记录鼠标点击结果
    /// </summary>
    public class MouseEventData {
		/// <summary>
		/// 选中的item
		/// </summary>
		public Game.Component.Item.BaseItem selectItem;
		/// <summary>
		/// 是否选到Drag物体
		/// </summary>
		public bool isSelectDragItem;
		/// <summary>
		/// 鼠标位置
		/// </summary>
		public Vector2 mousePos = Vector2.zero;
		/// <summary>
		/// 鼠标按下时的位置
		/// </summary>
		public Vector2 downMousePos = Vector2.zero;
		/// <summary>
		/// 是得选到游戏区域
		/// </summary>
		public bool isClrCamera;
		/// <summary>
		/// 点击折纸区域
		/// </summary>
		public bool isClickWheel;
		/// <summary>
		/// 点击折纸区域内物体
		/// </summary>
		public bool isClickWheelItem;
		/// <summary>
		/// 拖动折纸区域外物体
		/// </summary>
		public bool isDragWheelItemOut;
		/// <summary>
		/// 点击UI界面
		/// </summary>
		public bool isClickUI;
	}
}
