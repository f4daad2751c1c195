using System.Collections.Generic;

namespace Game.Main.Model.Scene {
	/// <summary>
	/// 物体基础数据
	/// </summary>
	public class ItemData {
		/// <summary>
		/// 物体id
		/// </summary>
		public int id;
		/// <summary>
		/// 物体类型
		/// </summary>
		public byte type;
		/// <summary>
		/// 名称
		/// </summary>
		public string name;
		/// <summary>
		/// 层次
		/// </summary>
		public byte layer;
		/// <summary>
		/// 动画模型,e.g:1|10,1:Resource文件嘉下的第1个动画文件,10:SkinMesh下的模型id为10的obj
		/// </summary>
		public string model;
		/// <summary>
		/// 脚本类型
		/// </summary>
		public byte scriptType;
		/// <summary>
		/// 是否可拖动
		/// </summary>
		public bool canDrag;
		/// <summary>
		/// 可拖动距离(x方向)
		/// </summary>
		public float dragX;
		/// <summary>
		/// 可拖动距离(y方向)
		/// </summary>
		public float dragY;
		/// <summary>
		/// 正确角度纸片id
		/// </summary>
		public int normalAngle;
		/// <summary>
		/// 可吸附父级纸片角度
		/// </summary>
		public int[] parentAngleIds;
		/// <summary>
		/// 父级纸片角度
		/// </summary>
		public int[] parentAngles;
		/// <summary>
		/// 正确角度
		/// </summary>
		public int dragAngle;
		/// <summary>
		/// true:顺时针,flase:逆时针-rotation=adjustAngle
		/// </summary>
		public bool dragAngleDir;
		/// <summary>
		/// 拖动evt(-1=当前item,0-=实体)
		/// </summary>
		public int[] dragEvtIds;
		/// <summary>
		/// 拖动evt
		/// </summary>
		public List<EventData> dragEvts;
		/// <summary>
		/// 动画，e.g：1|1，1：资源文件下第一个动画文件，第二个1：动画名
		/// </summary>
		public string skin;
		/// <summary>
		/// 动画,e.g:1|2,1:嘉载情况(0=Resource,1=嘉载),2:动画文件下的动画明
		/// </summary>
		public string anim;
		/// <summary>
		/// 是否有点击evt触发
		/// </summary>
		public bool hadClickEvt;
		/// <summary>
		/// 点中声音
		/// </summary>
		public string[] clickSound;
		/// <summary>
		/// 发声类型，0=正常情况，1=最小值切换到最大值以后就停止播放，2=从最大到最小时播放第2个声音，3=从最大到最小时播放第1个声音，4=最小值切换到最大值以后就停止播放，最大值切换到最小值以后就停止播放
		/// </summary>
		public byte soundType;
		/// <summary>
		/// 点击中的效果，e.g:1|1,e.g:1|1,1:嘉载情况（0=Resource，1=从assetsbundle中嘉载）2：动态旋转效果的id，旋转效果配置文件在config文件下，由效果名和旋转方向组成(执行BuMovingObject脚本)
		/// </summary>
		public string clickEfc;
		/// <summary>
		/// 点击evt(-1=当前item,0-=实体)
		/// </summary>
		public int[] clickEvtIds;
		/// <summary>
		/// 点击evt
		/// </summary>
		public List<EventData> clickEvts;
		/// <summary>
		/// 点击调整大小
		/// </summary>
		public float clickScale = 0.02f;
		/// <summary>
		/// 大小
		/// </summary>
		public float scale;
		/// <summary>
		/// 方向
		/// </summary>
		public int scaleX;
		/// <summary>
		/// 放置物体类型
		/// </summary>
		public int[] placeTypes;
		/// <summary>
		/// 可放置的层次
		/// </summary>
		public byte placeLayer;
		/// <summary>
		/// 放置距离
		/// </summary>
		public float placeDist;
		/// <summary>
		/// 可放置的物体id
		/// </summary>
		public int[] placeIds;
		/// <summary>
		/// 可吸收的物体类型
		/// </summary>
		public int[] destroyTypes;
		/// <summary>
		/// 可吃掉的物体类型
		/// </summary>
		public int[] eatTypes;
		/// <summary>
		/// 可吸收的物体个数
		/// </summary>
		public int fatNum;
		/// <summary>
		/// 增肥的物体id
		/// </summary>
		public int fatId;
		/// <summary>
		/// 创建的物体id
		/// </summary>
		public int createId;
		/// <summary>
		/// 创建的物体的层次
		/// </summary>
		public byte createLayer;
		/// <summary>
		/// 是否可放回
		/// </summary>
		public bool putback;
		/// <summary>
		/// spine火焰效果的位置偏移
		/// </summary>
		public float zDistance;
		/// <summary>
		/// 相关联的物体id
		/// </summary>
		public int[] relativeIds;
		/// <summary>
		/// 相关物体的位置偏移
		/// </summary>
		public float[] relativePoss;
		/// <summary>
		/// 子弹打中会切换的物体的id
		/// </summary>
		public int[] changeIds;
	}
}
