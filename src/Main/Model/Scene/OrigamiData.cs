namespace Game.Main.Model.Scene {
	/// <summary>
	/// 折纸界面数据
	/// </summary>
	public class OrigamiData {
		/// <summary>
		/// 拼图界面id
		/// </summary>
		public int id;
		/// <summary>
		/// 拼图快
		/// </summary>
		public byte[][] sprites;
		/// <summary>
		/// 拼图方向
		/// </summary>
		public byte[] dirs;
		/// <summary>
		/// 拼图对应的物体id
		/// </summary>
		public int itemId;
	}
}
