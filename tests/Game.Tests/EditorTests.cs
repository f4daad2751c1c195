/*
 * Boots the map-editor scene and checks three things there: arrow-key camera speed and key
 * priority, the FPS label's half-second measuring window, and dragging of DragObj by its grab
 * offset. The FPS label is also checked in the game scene. CameraAfter holds one key for a number
 * of frames and returns the absolute camera position, so the expected values build up over the
 * whole test.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The map-editor scene (J17, J19) and the FPS label in both scenes (J18).
    /// </summary>
    public class EditorTests
    {
        private static Vector3 CameraAfter(KeyCode key, int frames)
        {
            Engine.SetKey(key, true);
            World.Frames(frames);
            Engine.SetKey(key, false);
            return Camera.main.transform.position;
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Compares whole vectors within 0.001 and reports both vectors when it fails.
            Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void ArrowKeysMoveTheCameraTwoUnitsASecondOneDirectionAtATime()
        {
            World.Reset();
            Boot.EditorScene();
            World.Frames(1);
            // Sixty frames of 1/60 s is one second, so x goes from 0 to -2. Thirty frames of right
            // then bring it back to -1.
            Assert.Equal(-2f, CameraAfter(KeyCode.LeftArrow, 60).x, 3);
            Assert.Equal(-1f, CameraAfter(KeyCode.RightArrow, 30).x, 3);
            Assert.Equal(2f, CameraAfter(KeyCode.UpArrow, 60).y, 3);
            Assert.Equal(1f, CameraAfter(KeyCode.DownArrow, 30).y, 3);

            // Left wins over right, right over up, up over down.
            Engine.SetKey(KeyCode.LeftArrow, true);
            // With left still held, pressing right for 30 frames moves x from -1 to -2, and y
            // stays at the 1 left by the earlier moves.
            Near(new Vector3(-2f, 1f, -10f), CameraAfter(KeyCode.RightArrow, 30));
            Engine.SetKey(KeyCode.LeftArrow, false);
            Engine.SetKey(KeyCode.RightArrow, true);
            Near(new Vector3(-1f, 1f, -10f), CameraAfter(KeyCode.UpArrow, 30));
            Engine.SetKey(KeyCode.RightArrow, false);
            Engine.SetKey(KeyCode.UpArrow, true);
            // Up held against down for 60 frames raises y from 1 to 3.
            Near(new Vector3(-1f, 3f, -10f), CameraAfter(KeyCode.DownArrow, 60));
            Engine.SetKey(KeyCode.UpArrow, false);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void FpsLabelCountsFramesOverEachHalfSecondOfRealTime()
        {
            World.Reset();
            Boot.EditorScene();
            try
            {
                // At 0.1 s a frame, 30 frames take three seconds of game time and hold six
                // half-second windows of five frames, which gives 10 FPS. Two frames finish no
                // window, so the label still reads 0.00.
                Engine.deltaTime = 0.1f;
                World.Frames(2);
                Assert.Equal(new[] { "FPS：0.00" }, Engine.GuiLabels);
                World.Frames(30);
                Assert.Equal(new[] { "FPS：10.00" }, Engine.GuiLabels);
            }
            finally
            {
                // Restored in finally so later tests run at the default 60 frames a second.
                Engine.deltaTime = 1f / 60f;
            }
            Assert.Empty(Engine.Exceptions);

            World.BootToTitle();
            Assert.Contains("FPS：60.00", Engine.GuiLabels);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void DragObjFollowsThePointerKeepingTheGrabOffset()
        {
            World.Reset();
            Boot.EditorScene();
            World.Frames(1);
            Transform drag = World.Find("DragObj").transform;
            World.Press(World.Point(new Vector3(0.5f, 0.5f, 0)));
            World.Move(World.Point(new Vector3(3f, 2f, 0)));
            // Pressing at (0.5, 0.5) and moving to (3, 2) shifts the object by (2.5, 1.5). The
            // offset between pointer and object is kept.
            Near(new Vector3(2.5f, 1.5f, 0), drag.position);
            World.Release();

            // A second grab, at another point of the object, keeps that offset.
            World.Press(World.Point(new Vector3(2f, 2f, 0)));
            World.Move(World.Point(new Vector3(-1f, -3f, 0)));
            // The second grab at (2, 2) has offset (0.5, -0.5) to the object at (2.5, 1.5), so
            // moving to (-1, -3) puts the object at (-0.5, -3.5).
            Near(new Vector3(-0.5f, -3.5f, 0), drag.position);
            World.Release();

            // Moving with the pointer up leaves it.
            World.Move(World.Point(new Vector3(4f, 0f, 0)));
            Near(new Vector3(-0.5f, -3.5f, 0), drag.position);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
