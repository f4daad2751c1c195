using System.Linq;
using BasicScript.Component;
using Game.Main.Model.Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PuzzleTests
    {
        const string VIEW = "Canvas/UILayer/PuzzleView/";
        const string SLOTS = VIEW + "Book/Page/Content/";
        const string PUZZLE1 = VIEW + "Book/PuzzleArea/1(Clone)/";

        /// <summary>
        /// J10: the book opens from the game view, pages wrap both ways, slots show collected items in colour
        /// and the rest grey, a collected one opens its puzzle, the catalog button returns, close gives the
        /// game view and scene input back.
        /// </summary>
        [Fact]
        public void TheBookBrowsesPagesAndOpensCollectedPuzzles()
        {
            World.StartGame(Collected("1002"));
            World.Click("Canvas/UILayer/GameView/BtnBook");
            Assert.True(World.RunUntil(() => World.Active(VIEW + "Book/Page") && !World.Active(VIEW + "LoadingMask"), 60));
            Assert.False(World.Active("Canvas/UILayer/GameView"));
            Assert.Equal(new[] { "1001_unfinished", "1002", "1003_unfinished", "1004_unfinished" }, Slots());
            Assert.Null(World.Find(SLOTS + "1002").GetComponent<UnityEngine.UI.Image>().material);
            Assert.NotNull(World.Find(SLOTS + "1001_unfinished").GetComponent<UnityEngine.UI.Image>().material);

            Turn("BtnNext");
            Assert.Equal("1005_unfinished", Slots()[0]);
            Turn("BtnNext");
            Assert.Equal("1001_unfinished", Slots()[0]);
            Turn("BtnLast");
            Assert.Equal("1005_unfinished", Slots()[0]);
            Turn("BtnLast");

            World.Click(SLOTS + "1001_unfinished");
            World.Frames(5);
            Assert.True(World.Active(VIEW + "Book/Page"));
            World.Click(SLOTS + "1002");
            Assert.True(World.RunUntil(() => World.Find(VIEW + "Book/PuzzleArea/2(Clone)") != null, 60));
            Assert.False(World.Active(VIEW + "Book/Page"));
            World.Click(VIEW + "Book/BtnCatalog");
            Assert.True(World.Active(VIEW + "Book/Page"));

            World.Click(VIEW + "BtnClose");
            World.Frames(2);
            Assert.Null(World.Find("Canvas/UILayer/PuzzleView"));
            Assert.True(World.Active("Canvas/UILayer/GameView"));
            World.Click("Wheel/BtnBook/CloseSmall");
            Assert.True(World.Active("Wheel/Items"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// J11 from the wheel: the pieces placed, the item is saved as collected, the wheel shows it in colour,
        /// stars and sound; the close hint after 2 s; closing plays the drag demo that creates the item.
        /// </summary>
        [Fact]
        public void SolvingAPuzzleFromTheWheelCollectsTheItemAndPlaysTheDemo()
        {
            World.StartGame();
            World.Click("Wheel/BtnBook/CloseSmall");
            World.Click("Wheel/Items/7/1001");
            World.Frames(90);
            for (int i = 0; i < 4; i++)
                PlacePiece(i, Vector2.zero);
            Assert.Equal(4, World.Find(PUZZLE1 + "Complete").transform.childCount);
            World.Frames(10);
            Assert.True(Vector3.Distance(World.Find(PUZZLE1 + "Demo/Piece3").transform.position, World.Find(PUZZLE1 + "Complete/Piece3").transform.position) < 0.01f);
            Assert.Equal("1001", PlayerPrefs.GetString("origamiArchive"));
            Assert.Equal(Color.white, World.Find("Wheel/Items/7/1001").GetComponent<SpriteRenderer>().color);
            Assert.True(World.Active(VIEW + "Book/Effect"));
            Assert.Contains("sound_blink", WheelTests.Playing());
            Assert.True(World.Active(VIEW + "CloseMask"));
            UnityEngine.UI.Image finger = World.Find(VIEW + "CloseMask/Finger").GetComponent<UnityEngine.UI.Image>();
            World.Frames(100);
            Assert.Equal(0, finger.color.a);
            World.Frames(30);
            Assert.True(finger.color.a > 0);

            int before = World.Find("Map").GetComponentsInChildren<Game.Component.Item.BaseItem>().Count(b => b.data.id == 1001);
            World.Click(VIEW + "BtnClose");
            Assert.True(World.Active("Canvas/UILayer/GameView/Mask"));
            Assert.True(World.RunUntil(() => !World.Active("Canvas/UILayer/GameView/Mask"), 400));
            World.Frames(2);
            Assert.Equal(before + 1, World.Find("Map").GetComponentsInChildren<Game.Component.Item.BaseItem>().Count(b => b.data.id == 1001));
            Assert.Contains("sound_explode", WheelTests.Playing());
            World.Click("Wheel/BtnBook/CloseSmall");
            Assert.True(World.Active("Wheel/Items"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Pieces can be dragged only after the scatter; one dropped 0.3 units off its place stays loose;
        /// solving a puzzle opened from the book keeps the archive, shows no close hint and plays no demo.
        /// </summary>
        [Fact]
        public void PiecesSnapOnlyNearTheirPlaceAndTheBookPuzzleHasNoDemo()
        {
            World.StartGame(Collected("1001"));
            World.Click("Canvas/UILayer/GameView/BtnBook");
            World.Frames(10);
            World.Click(SLOTS + "1001");
            World.Frames(10);
            Assert.Null(World.Find(PUZZLE1 + "Puzzles/Piece0").GetComponent<DragObject>());
            World.Frames(70);
            Assert.NotNull(World.Find(PUZZLE1 + "Puzzles/Piece0").GetComponent<DragObject>());

            PlacePiece(0, new Vector2(25, 0));
            Assert.Equal(0, World.Find(PUZZLE1 + "Complete").transform.childCount);
            for (int i = 0; i < 4; i++)
                PlacePiece(i, Vector2.zero);
            Assert.True(World.Active(VIEW + "Book/Effect"));
            Assert.Equal(new[] { 1001 }, SceneModel.Instance.origamiData);
            Assert.Equal("1001", PlayerPrefs.GetString("origamiArchive"));
            World.Frames(150);
            Assert.False(World.Active(VIEW + "CloseMask"));

            World.Click(VIEW + "BtnClose");
            World.Frames(100);
            Assert.False(World.Active("Canvas/UILayer/GameView/Mask") || World.Active("Wheel/Finger"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// A fresh data folder whose save holds the given collected item ids.
        /// </summary>
        static string Collected(string ids)
        {
            string dir = World.Reset();
            PlayerPrefs.SetString("origamiArchive", ids);
            return dir;
        }

        /// <summary>
        /// Clicks a page button and waits for the page's images.
        /// </summary>
        static void Turn(string button)
        {
            World.Click(VIEW + "Book/Page/" + button);
            Assert.True(World.RunUntil(() => !World.Active(VIEW + "LoadingMask"), 60));
        }

        static string[] Slots()
        {
            Transform content = World.Find(SLOTS.TrimEnd('/')).transform;
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name).ToArray();
        }

        /// <summary>
        /// Drags piece i of puzzle 1 to its place plus an offset in pixels: a first step past the drag
        /// threshold, then to the place, then one more step so the Drag event sees it there.
        /// </summary>
        static void PlacePiece(int i, Vector2 offset)
        {
            Vector2 from = World.Point(PUZZLE1 + "Puzzles/Piece" + i), to = World.Point(PUZZLE1 + "Demo/Piece" + i) + offset;
            Vector2 step = new Vector2(12, 0);
            World.Press(from);
            World.Move(from + step);
            World.Move(to + step);
            World.Move(to + step + Vector2.right);
            World.Release();
        }
    }
}
