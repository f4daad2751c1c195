using System.Linq;
using Game.Main.Model.Scene;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J22: FindPath.Find on a Grid, and the BinaryHeap its search rests on. Nothing in the game builds a
    /// grid, so the tests call the search themselves.
    /// </summary>
    public class FindPathTests
    {
        /// <summary>
        /// A grid drawn as text, top row first: '#' a barrier, 'S' the start, 'E' the end. Returns the path
        /// as "x,y" steps, or null when Find gives false.
        /// </summary>
        private static string Path(params string[] rows)
        {
            int h = rows.Length, w = rows[0].Length;
            Grid grid = new Grid(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    char c = rows[h - 1 - y][x];
                    grid.nodes[x][y] = new Node(x, y) { moveable = c != '#' };
                    if (c == 'S') grid.SetStartNode(x, y);
                    if (c == 'E') grid.SetEndNode(x, y);
                }
            FindPath find = new FindPath();
            return find.Find(grid) ? string.Join(" ", find.GetPath().Select(n => n.x + "," + n.y)) : null;
        }

        [Fact]
        public void FindsAStraightOrSmoothedPath()
        {
            Assert.Equal("0,0 5,0", Path("S....E"));
            // Clear 45-degree lines from the grid's edge rows, both ways.
            Assert.Equal("0,0 3,3", Path("...E", "....", "....", "S..."));
            Assert.Equal("3,3 0,0", Path("...S", "....", "....", "E..."));
            Assert.Equal("0,1 2,3 5,1", Path("......",
                                             "..#...",
                                             "S.#..E",
                                             "..#..."));
            // A node reached again by a cheaper route moves up in the open heap, so the cheaper way
            // round the barrier wins.
            Assert.Equal("3,0 3,1 2,2 0,0", Path(".....",
                                                 "..#..",
                                                 "E#.S."));
        }

        [Fact]
        public void AWalledOffEndGivesAPathCutAtTheWall()
        {
            // Barriers only cost more, so the search still reaches the end; the path stops at the wall.
            Assert.Equal("4,1 5,1", Path("...#..",
                                         "S..#.E",
                                         "...#.."));
        }

        [Fact]
        public void HeapShiftsLowestFirst()
        {
            BinaryHeap heap = new BinaryHeap();
            foreach (float f in new[] { 5f, 3f, 8f, 1f, 9f, 2f, 7f, 2f })
                heap.Push(new Node(0, 0) { f = f });
            Assert.Equal(new[] { 1f, 2f, 2f, 3f, 5f, 7f, 8f, 9f }, Enumerable.Range(0, 8).Select(i => heap.Shift().f));
            Assert.Null(heap.Shift());
        }
    }
}
