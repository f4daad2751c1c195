/*
 * Finds a route across a grid of Node cells with A* search and then trims it to few waypoints.
 * Find resets the grid and returns a two-point path when the straight line from start to end is
 * clear. Otherwise it runs Search, which pushes each popped node's neighbours into a BinaryHeap
 * ordered by f. When the end is popped, BuildPath follows parent links back, Floyd drops redundant
 * points, and the list is reversed so GetPath reads from start to end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Main.Model.Scene {
	public class FindPath {
		private BinaryHeap open; 		// 开启列表
		private List<Node> close;		// 关闭列表
		private float straightCost = 1f; 	// 横向评分
		private float diagCost = 1.414f; 		// 斜向评分
		private Grid grid;		// 需要寻路的格子
		private Node startNode;		// 寻路起点
		private Node endNode;		// 寻路终点
		private List<Node> path;		// 存储结果
		/// <summary>
		/// Find increments this before searching, so it is at least 1 and never equals the 0 that
		/// Grid.Reset leaves in each node's isOpen and isClose.
		/// </summary>
		private int useNum;		// 判断是否需要对数据初始化
		/// <summary>
		/// Multiplier for a blocked step: such cells stay reachable, but a straight step into one
		/// costs 10000 instead of 1.
		/// </summary>
		private int maxCost = 10000;		// 障碍物评分
		public FindPath() { 
		}

		public bool Find(Grid grid) {
			this.grid = grid;
			// Calls Reset on every cell, so every entry of grid.nodes must already hold a Node.
			this.grid.Reset();
			open = new BinaryHeap();
			close = new List<Node>();
			startNode = grid.startNode;
			endNode = grid.endNode;
			startNode.g = 0;
			startNode.h = Diagonal(startNode);
			startNode.f = startNode.g + startNode.h;
			useNum++;
			path = new List<Node>();
			// With a clear straight line the search is skipped and the path is just start then
			// end.
			if (IsCrossAble(startNode, endNode)) {
				path.Add(startNode);
				path.Add(endNode);
				return true;
			}
			return Search();
		}

		/// <summary>
		/// 寻路核心函数
		/// </summary>
		/// <returns></returns>
		private bool Search() {
			if (startNode == endNode) {
				return false;
			}
			Node currentNode = startNode;
			// The loop ends when endNode is popped from the heap, not when it is first pushed.
			while (currentNode != endNode) {
				// 计算寻路范围（以当前Node为中心的9宫格）
				int startX = currentNode.x - 1 < 0 ? 0 : currentNode.x - 1;
				int endX = currentNode.x + 1 > grid.colNum - 1 ? grid.colNum - 1 : currentNode.x + 1;
				int startY = currentNode.y - 1 < 0 ? 0 : currentNode.y - 1;
				int endY = currentNode.y + 1 > grid.rowNum - 1 ? grid.rowNum - 1 : currentNode.y + 1;

				for (int i = startX; i <= endX; i++) {
					for (int j = startY; j <= endY; j++) {

						// 判断是遍历到自己就跳过该节点
						Node testNode = grid.GetNode(i, j);
						if (testNode == currentNode) {
							continue;
						}

						// 用来判断是横向与纵向节点
						float stepCost = this.straightCost;

						// 判断是否为障碍物（或两侧都不可走），障碍物储存评分为max
						if (!testNode.moveable || !grid.GetNode(currentNode.x, testNode.y).moveable && !grid.GetNode(testNode.x, currentNode.y).moveable) {
							testNode.cost = maxCost;
						} else {
							testNode.cost = 1;
						}

						// 如果不是横向或纵向的就是斜向的
						if (currentNode.x != testNode.x && currentNode.y != testNode.y) {
							stepCost = this.diagCost;
						}
						// Example: from g 2, a diagonal step to a free cell gives 2 + 1.414 * 1 =
						// 3.414, and a straight step into a blocked cell gives 2 + 1 * 10000 =
						// 10002.
						float g = currentNode.g + stepCost * testNode.cost;
						float h = Diagonal(testNode);
						float f = g + h;

						// 计算开启与关闭列表，计算F值，选择消耗最小的一个
						if (testNode.isOpen == useNum || testNode.isClose == useNum) {
							// IF里面的代码就是判断节点在本次search中是否已经处理过
							// 处理过的节点，如果计算值f比他原数据小，那记录的东西自然是需要重记录的。
							if (f < testNode.f) {
								// A closed node is no longer in the heap, so UpdateNode does not
								// find it and only its stored values change.
								testNode.f = f;
								testNode.g = g;
								testNode.h = h;
								testNode.parent = currentNode;
								// A node still in the open heap rises to its new place.
								open.UpdateNode(testNode);
							}
						} else {
							// On the first visit in this search, the node records its costs and
							// parent, is marked open with useNum and is pushed.
							testNode.f = f;
							testNode.g = g;
							testNode.h = h;
							testNode.parent = currentNode;
							testNode.isOpen = useNum;
							open.Push(testNode);
						}
					}
				}

				// 把当前的node压入关闭列表
				currentNode.isClose = useNum;
				close.Add(currentNode);

				// 作为判断是否存在死路的参考，如果open没有东西了代表这个节点周围没有路了。
				if (open.length == 0) {
					return false;
				}

				// 获取下一个节点，当前的节点必然要设置为进入close状态
				currentNode = open.Shift();
			}
			// while循环当前node不是endNode就执行
			// 当代码执行到这一步时，就代表search到最后一步了
			// 执行建立路劲步骤
			BuildPath();
			return true;
		}

		private void BuildPath() {
			// The path is gathered from the end backwards, and Floyd works on it in that
			// end-to-start order.
			path.Add(endNode);
			Node parent = endNode;
			while (parent != startNode) {
				Node nowNode = parent;
				parent = parent.parent;
				// 特殊路劲判断
				if (parent.moveable && (grid.GetNode(nowNode.x, parent.y).moveable || grid.GetNode(parent.x, nowNode.y).moveable)) {
					path.Add(parent);
				} else {
					// At the first parent that fails, the walk stops, and the path begins at the
					// last accepted node instead of startNode.
					parent = nowNode;
					break;
				}
			}
			Floyd();
			path.Reverse();
		}

		private void Floyd() {
			if (path == null)
				return;

			int num = path.Count;
			// A middle point is dropped when the steps into and out of it match;
			// [(2,2),(1,1),(0,0)] gives (-1,-1) twice, so (1,1) goes.
			if (num > 2) {
				Node vector1 = new Node(0, 0);
				Node vector2 = new Node(0, 0);
				FloydVector(vector1, path[num - 1], path[num - 2]);
				for (int i = num - 3; i >= 0; i--) {
					FloydVector(vector2, path[i + 1], path[i]);
					if (vector1.x == vector2.x && vector1.y == vector2.y) {
						path.RemoveAt(i + 1);
					} else {
						vector1.x = vector2.x;
						vector1.y = vector2.y;
					}
				}
			}

			// Working from the far end, this finds the earliest point j with a clear line to
			// path[i] and deletes every point between them.
			num = path.Count;
			for (int i = num - 1; i >= 0; i--) {
				for (int j = 0; j < i - 1; j++) {
					if (IsCrossAble(path[i], path[j])) {
						for (int k = i - 1; k > j; k--) {
							path.RemoveAt(k);
						}
						// i becomes j, and the loop's i-- then continues from the point before j.
						i = j;
						num = path.Count;
						break;
					}
				}
			}
		}

		private void FloydVector(Node target, Node n1, Node n2) {
			target.x = n1.x - n2.x;
			target.y = n1.y - n2.y;
		}

		private bool IsCrossAble(Node n1, Node n2) {
			// The Point copies let the axis swap below change coordinates without touching the
			// nodes.
			Point p1 = new Point(n1.x, n1.y);
			Point p2 = new Point(n2.x, n2.y);

			// When the line is steeper in y, the axes are swapped so x advances by one per step;
			// the isBarrier calls swap the coordinates back.
			bool changed = Mathf.Abs(p2.y - p1.y) > Mathf.Abs(p2.x - p1.x);
			if (changed) {
				int swap = p1.x;
				p1.x = p1.y;
				p1.y = swap;

				swap = p2.x;
				p2.x = p2.y;
				p2.y = swap;
			}

			int stepX = p2.x > p1.x ? 1 : p2.x < p1.x ? -1 : 0;
			float stepY = 0;

			if (p2.x != p1.x) {
				// This is the rise per column: from (0,0) to (4,2) it is 0.5.
				stepY = (p2.y - p1.y) / (float)Mathf.Abs(p2.x - p1.x);
			}

			float nx = p1.x + stepX;
			float ny = p1.y + stepY;

			if (changed) {
				if (isBarrier(p1.y, p1.x)) {
					return false;
				}
			} else {
				if (isBarrier(p1.x, p1.y)) {
					return false;
				}
			}

			// A slope of exactly 1 never sets changed, so for it the cells beside the start and
			// the end are checked too, which keeps the line out of blocked corners.
			if (Mathf.Abs(p1.x - p2.x) == Mathf.Abs(p1.y - p2.y)) {
				if (p1.x < p2.x && p1.y < p2.y) {
					if (isBarrier(p1.x, p1.y + 1) || isBarrier(p2.x, p2.y - 1)) {
						return false;
					}
				} else if (p1.x > p2.x && p1.y > p2.y) {
					if (isBarrier(p1.x, p1.y - 1) || isBarrier(p2.x, p2.y + 1)) {
						return false;
					}
				} else if (p1.x < p2.x && p1.y > p2.y) {
					if (isBarrier(p1.x, p1.y - 1) || isBarrier(p2.x, p2.y + 1)) {
						return false;
					}
				} else if (p1.x > p2.x && p1.y < p2.y) {
					if (isBarrier(p1.x, p1.y + 1) || isBarrier(p2.x, p2.y - 1)) {
						return false;
					}
				}
			}

			// For (0,0) to (4,2): column 1 at y 0.5 checks rows 0 and 1; column 2 at y 1.0 checks
			// rows 1, 2 and 0; column 3 at y 1.5 checks rows 1 and 2.
			while (nx != p2.x) {
				int iy1 = Mathf.FloorToInt(ny);
				int iy2 = Mathf.CeilToInt(ny);

				if (changed) {
					if (isBarrier(iy1, (int)nx)) {
						return false;
					}
				} else {
					if (isBarrier((int)nx, iy1)) {
						return false;
					}
				}

				if (iy1 != iy2) {
					if (changed) {
						if (isBarrier(iy2, (int)nx)) {
							return false;
						}
					} else {
						if (isBarrier((int)nx, iy2)) {
							return false;
						}
					}
				} else if (stepY != 0) {
					// When a sloping line crosses a column exactly on a row, the rows above and
					// below are checked as well.
					if (changed) {
						if (isBarrier(iy2 + 1, (int)nx) || isBarrier(iy2 - 1, (int)nx)) {
							return false;
						}
					} else {
						if (isBarrier((int)nx, iy2 + 1) || isBarrier((int)nx, iy2 - 1)) {
							return false;
						}
					}
				}

				nx += stepX;
				ny += stepY;
			}

			if (changed) {
				if (isBarrier(p2.y, p2.x)) {
					return false;
				}
			} else {
				if (isBarrier(p2.x, p2.y)) {
					return false;
				}
			}
			return true;
		}

		private bool isBarrier(int x, int y) {
			return !grid.GetNode(x, y).moveable;
		}

		/// <summary>
		/// This is the octile distance: 3 columns and 5 rows away gives 3 diagonal and 2 straight
		/// steps, so 1.414 * 3 + 1 * 2 = 6.242.
		/// </summary>
		private float Diagonal(Node node) {
			int absX = Mathf.Abs(node.x - endNode.x);
			int absY = Mathf.Abs(node.y - endNode.y);
			int diag = Mathf.Min(absX, absY);
			int stra = absX + absY;
			return diagCost * diag + straightCost * (stra - 2 * diag);
		}

		/// <summary>
		/// Returns null before any Find and an empty list when Search failed.
		/// </summary>
		public List<Node> GetPath() {
			return path;
		}
	}

	class Point {
		public int x;
		public int y;

		public Point(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// Nodes are stored as nodes[x][y] with x below colNum and y below rowNum; the constructor only
	/// allocates the arrays.
	/// </summary>
	public class Grid {
		public Node startNode;

		public Node endNode;

		public Node[][] nodes;

		public int rowNum;

		public int colNum;

		public Grid(int colNum, int rowNum) {
			this.colNum = colNum;
			this.rowNum = rowNum;

			nodes = new Node[colNum][];
			for (int i = 0; i < nodes.Length; i++) {
				nodes[i] = new Node[rowNum];
			}
		}

		public void Reset() {
			for (int i = 0; i < colNum; i++) {
				for (int j = 0; j < rowNum; j++) {
					nodes[i][j].Reset();
				}
			}
		}

		public Node GetNode(int x, int y) {
			return nodes[x][y];
		}

		public void SetEndNode(int x, int y) {
			endNode = nodes[x][y];
		}

		public void SetStartNode(int x, int y) {
			startNode = nodes[x][y];
		}
	}
}
