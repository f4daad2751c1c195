using System.Collections.Generic;
namespace Game.Main.Model.Scene{
	/// <summary>
	/// 保存部件的运行信息
	/// </summary>
	public class ItemArchiveData {

		/// <summary>
		/// 物体索引
		/// </summary>
		public int index;
		/// <summary>
		/// 位置
		/// </summary>
		public float x;
		/// <summary>
		/// 位置
		/// </summary>
		public float y;
		/// <summary>
		/// 同scaleX
		/// </summary>
		public int scaleX;
		/// <summary>
		/// 同层次
		/// </summary>
		public int layer;
		/// <summary>
		/// 颜色
		/// </summary>
		public byte colorR;
		/// <summary>
		/// 颜色
		/// </summary>
		public byte colorG;
		/// <summary>
		/// 颜色
		/// </summary>
		public byte colorB;
		/// <summary>
		/// item基础数据
		/// </summary>
		public ItemData data;
		/// <summary>
		/// 创建其它物体的索引
		/// </summary>
		public List<int> createIndexs;
		/// <summary>
		/// 子物体索引
		/// </summary>
		public List<int> childIndexs;
	}
}
