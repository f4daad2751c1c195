namespace Game.Main.Model.Scene {
	public class Node {
		/// <summary>
		/// x and y are grid indices, and they must match the node's slot in Grid.nodes for
		/// neighbour lookups to work.
		/// </summary>
		public int x;	// -x,node的x值
		public int y;	// -x,node的y值
		public float posX;		// 用来做特殊的位置的标识
		public float posY;		// 用来做特殊的位置的标识
		public float f;		// f,开启节点的估值
		public float g;		// g,该点的评分
		public float h;		// h,当前点到终点的估值
		public Node parent;		// -x,父亲结点
		public int cost;		// -x,障碍物记录
		public bool moveable = true;		// -x,判断点是能移动
		/// <summary>
		/// These hold a FindPath generation number (useNum), not a bool; 0 means the node has not
		/// been touched since the last Reset.
		/// </summary>
		public int isOpen;		// -x,是否压入open
		public int isClose;		// -x,是否压入close

		public Node(int x, int y) {
			this.x = x;
			this.y = y;
		}

		public void Reset() {
			f = 0;
			g = 0;
			h = 0;
			parent = null;
			cost = 0;
			isOpen = 0;
			isClose = 0;
		}
	}
}		
