/*
 * Min-heap of Node objects ordered by f, kept in a list where the node at index i has children at
 * 2i+1 and 2i+2. Push sifts a new node up. Shift removes the root and sinks the former last node
 * from the top. UpdateNode sifts an existing node up after its f has dropped.
 */
using System.Collections.Generic;

namespace Game.Main.Model.Scene {
	/// <summary>
	/// 二叉堆/优先队列
	/// </summary>
	public class BinaryHeap {
		private List<Node> data;

		public BinaryHeap() {
			data = new List<Node>();
		}

		public void Push(Node node) {
			// 先push进data最后
			data.Add(node);

			// 判断，当data长度大于1才开始排序
			int index = data.Count;
			// index is the new node's one-based position, so index / 2 - 1 is its zero-based
			// parent; a fourth node (index 4) has parent 1.
			if (index > 1) {
				// 父节点下标
				int parentIndex = index / 2 - 1;
				
				// 当node的f值比其父节点小时，交换两者位置
				while (CompareTwoNodes(node, data[parentIndex])) {
					Node tmpNode = data[parentIndex];
					data[parentIndex] = node;
					data[index - 1] = tmpNode;
					index = index >> 1;
					parentIndex = index / 2 - 1;
					// Past the root the parent index becomes -1, which ends the climb.
					if (parentIndex < 0) {
						return;
					}
				}
			}
		}

		public Node Shift() {
			if (data.Count <= 0) {
				return null;
			}

			// data的第一个node必然是拥有最小花费距离的那个
			Node node = ShiftData();
			// num is the count left after the root is removed; with one node left no reordering is
			// needed.
			int num = data.Count;
			if (num > 1) {
				// 把最后一个node插入到第一个
				Node lastNode = PopData();
				// Moving the last node to slot 0 brings the count back to num before it sinks.
				data.Insert(0, lastNode);

				// 下沉
				int index = 0;
				int childIndex = ((index + 1) << 1) - 1;
				while (childIndex < num) {
					int minChildIndex;
					if (childIndex + 1 == num) {
						// 正好是最后一个了
						minChildIndex = childIndex;
					} else {
						// 判断谁更小可以上浮
						minChildIndex = CompareTwoNodes(data[childIndex], data[childIndex + 1]) ? childIndex : childIndex + 1;
					}
					// The comparison is strict: an equal f stops the sink, and a tie between two
					// children picks the right one.
					if (CompareTwoNodes(data[minChildIndex], lastNode)) {
						// 交换位置
						Node tmpNode = data[minChildIndex];
						data[minChildIndex] = lastNode;
						data[index] = tmpNode;
						index = minChildIndex;
						childIndex = ((index + 1) << 1) - 1;
					} else {
						break;
					}
				}
			}

			return node;
		}

		public void UpdateNode(Node node) {
			// A node not in the list gives IndexOf -1, so index is 0 and nothing moves; only
			// upward moves are made, so this fits a lowered f.
			int index = data.IndexOf(node) + 1;
			if (index != 0) {
				int parentIndex = index / 2 - 1;

				// 判断父亲是否需要交换
				while (parentIndex >= 0 && CompareTwoNodes(node, data[parentIndex])) {
					Node tmpNode = data[parentIndex];
					data[parentIndex] = node;
					data[index - 1] = tmpNode;
					index = index >> 1;
					parentIndex = index / 2 - 1;
				}
			}
		}

		/// <summary>
		/// 从头部移除数据
		/// </summary>
		/// <returns>删除的数据</returns>
		private Node ShiftData() {
			if (data.Count > 0) {
				Node result = data[0];
				data.RemoveAt(0);
				return result;
			}

			return null;
		}

		/// <summary>
		/// 从尾部移除数据
		/// </summary>
		/// <returns>删除的数据</returns>
		private Node PopData() {
			if (data.Count > 0) {
				int index = data.Count - 1;
				Node result = data[index];
				data.RemoveAt(index);
				return result;
			}

			return null;
		}

		private bool CompareTwoNodes(Node node1, Node node2) {
			return node1.f < node2.f;
		}

		public int length {
			get {
				return data.Count;
			}
		}
	}
}
