/*
 * Drives the origami wheel through pointer input and checks the result in the scene: the hint
 * shake on the tree, opening and closing, item colours, dragging a collected item into the map,
 * opening a puzzle, spinning and coasting. Each test builds its world through World, which clears
 * the game's statics and gives PlayerPrefs a temporary folder. The returned folder is passed back
 * to StartGame when a test needs state that outlives a reboot. The static helpers read angles,
 * wheel sprites, map items and playing clips.
 */
using System.Linq;
using BasicScript.Component;
using Game.Component.Item;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WheelTests
    {
        /// <summary>
        /// J9: the hint shake, opening, colours, dragging a collected item into the scene, closing, and a tap on
        /// an uncollected item opening its puzzle.
        /// </summary>
        [Fact]
        public void TheWheelOpensCreatesCollectedItemsAndOpensPuzzles()
        {
            // Reset runs first so the archive can be written to the new PlayerPrefs folder;
            // StartGame(dir) boots on that same folder, so the game sees item 1001 as already
            // collected.
            string dir = World.Reset();
            PlayerPrefs.SetString("origamiArchive", "1001");
            World.StartGame(dir);
            Transform tree = World.Find("Wheel/BtnBook/Tree").transform;
            // Waits up to 300 frames for the hint: a ShakeObject on the tree and a tilt away from
            // zero.
            Assert.True(World.RunUntil(() => tree.GetComponent<ShakeObject>() != null && tree.localEulerAngles.z != 0, 300));

            World.Click("Wheel/BtnBook/CloseSmall");
            Assert.True(World.Active("Wheel/BtnBook/Close") && World.Active("Wheel/Items") && World.Active("Wheel/Content"));
            Assert.Equal(1, PlayerPrefs.GetInt("isOpenOrigami"));
            // A collected item is drawn white; an uncollected one is a black silhouette at 0.39
            // alpha.
            Assert.Equal(Color.white, Sprite("1001").color);
            Assert.Equal(new Color(0, 0, 0, 0.39f), Sprite("1002").color);

            // Counted before the drag, so the new item is the extra, last one under Map.
            int before = Items(1001).Length;
            Vector3 drop = new Vector3(59, 2, 0);
            World.Drag(World.Point("Wheel/Items/7/1001"), World.Point(drop));
            World.Frames(2);
            BaseItem made = Items(1001).Last();
            Assert.Equal(before + 1, Items(1001).Length);
            // The created item must land within half a unit of the drop point.
            Assert.InRange(made.transform.position.x, drop.x - 0.5f, drop.x + 0.5f);
            Assert.Contains(made.GetComponentsInChildren<Transform>(), t => t.name == "efc_blink_1");
            Assert.True(World.Find("GamePoolManager").GetComponentsInChildren<Transform>()
                .Any(t => t.name == "efc_explode_1" && Vector2.Distance(t.position, made.transform.position) < 1));
            Assert.Contains("sound_explode", Playing());

            // A press and release at this screen point closes the wheel back to its small button.
            World.Press(new Vector2(300, 600));
            World.Release();
            Assert.True(World.Active("Wheel/BtnBook/CloseSmall") && !World.Active("Wheel/Items"));

            World.Click("Wheel/BtnBook/CloseSmall");
            World.Click("Wheel/Items/6/1002");
            // Allows up to 60 frames for the puzzle piece to be built under PuzzleArea.
            Assert.True(World.RunUntil(() => World.Find("Canvas/UILayer/PuzzleView/Book/PuzzleArea/2(Clone)") != null, 60));
            Assert.False(World.Active("Wheel/Items") || World.Active("Wheel/BtnBook/CloseSmall") || World.Active("Canvas/UILayer/GameView"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The tree shakes only until the wheel has been opened once, also in a later run (the saved flag).
        /// </summary>
        [Fact]
        public void TheTreeHintStopsOnceTheWheelWasOpened()
        {
            // The folder is kept so the second boot reads the flag saved by this run.
            string dir = World.StartGame();
            World.Click("Wheel/BtnBook/CloseSmall");
            World.Frames(300);
            Assert.Null(World.Find("Wheel/BtnBook/Tree").GetComponent<ShakeObject>());

            World.StartGame(dir);
            World.Frames(300);
            Assert.Null(World.Find("Wheel/BtnBook/Tree").GetComponent<ShakeObject>());
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The wheel body follows the finger's angle; a fast release coasts past the finger, a release after
        /// holding still stops where the finger left it.
        /// </summary>
        [Fact]
        public void TheWheelSpinsWithTheFingerAndCoastsOnlyAfterAFastRelease()
        {
            World.StartGame();
            World.Click("Wheel/BtnBook/CloseSmall");
            Transform content = World.Find("Wheel/Content").transform;
            Vector3 c = content.position;
            // Both points are 1.5 units above the centre, one left and one right, so the sweep
            // turns the finger's angle by 90 degrees.
            Vector2 from = World.Point(c + new Vector3(-1.5f, 1.5f)), to = World.Point(c + new Vector3(1.5f, 1.5f));

            World.Press(from);
            for (int i = 1; i <= 90; i++)
                World.Move(Vector2.Lerp(from, to, i / 90f));
            World.Frames(30);
            // After a slow 90-frame sweep and 30 still frames, the body sits at 0 degrees, and it
            // stays there after the release.
            Assert.InRange(Angle(content.eulerAngles.z, 0), -1f, 1f);
            World.Release();
            World.Frames(60);
            Assert.InRange(Angle(content.eulerAngles.z, 0), -1f, 1f);

            // The same sweep back in only three moves, so the release is fast and the body ends
            // more than 20 degrees from 90.
            World.Drag(to, from, 3);
            World.Frames(20);
            Assert.True(Mathf.Abs(Angle(content.eulerAngles.z, 90)) > 20);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Signed difference of two angles in degrees, within -180..180.
        /// </summary>
        static float Angle(float a, float b)
        {
            // The +540 keeps the value positive before the second modulo. Example: Angle(350, 10)
            // gives (340 + 540) % 360 - 180 = -20, and Angle(10, 350) gives 20.
            return ((a - b) % 360 + 540) % 360 - 180;
        }

        static SpriteRenderer Sprite(string id)
        {
            // Passing true includes inactive children, so sprites are found even while the wheel
            // is closed.
            return World.Find("Wheel/Items").GetComponentsInChildren<SpriteRenderer>(true).First(s => s.name == id);
        }

        static BaseItem[] Items(int id)
        {
            // Only active BaseItems under Map are counted.
            return World.Find("Map").GetComponentsInChildren<BaseItem>().Where(i => i.data.id == id).ToArray();
        }

        /// <summary>
        /// Names of the clips the AudioManager is playing.
        /// </summary>
        public static string[] Playing()
        {
            return World.Find("AudioManager").GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();
        }
    }
}
