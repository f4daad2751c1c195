using System.Linq;
using Game.Component.Item;
using Game.Core;
using Game.Main.View.Scene;
using Game.Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Helpers for the scene's items (T9's tests): find by id, tap, drag by world points.
    /// </summary>
    internal static class Items
    {
        /// <summary>Starts the game and, once the map's camera event is over, puts the camera back at x.</summary>
        public static void Start(float x = 57.54f)
        {
            World.StartGame();
            World.Frames(120);
            Singleton<CameraManager>.Instance.SetPositionX(x);
            World.Frames(1);
        }

        public static BaseItem Of(int id)
        {
            return Scene.Instance.GetItemById(id).FirstOrDefault();
        }

        public static int Count(int id)
        {
            return Scene.Instance.GetItemById(id).Count;
        }

        /// <summary>The screen point just above an item's pivot (inside its box).</summary>
        public static Vector2 At(BaseItem item, float dy = 0.2f)
        {
            return World.Point(item.transform.position + new Vector3(0, dy, 0));
        }

        public static void Tap(Vector2 p, int frames = 5)
        {
            World.Press(p);
            World.Release();
            World.Frames(frames);
        }

        /// <summary>Drags an item from just above its pivot to a world point, then lets it settle.</summary>
        public static void DragTo(BaseItem item, Vector3 world, int settle = 120)
        {
            World.Drag(At(item), World.Point(world));
            World.Frames(settle);
        }

        public static AudioSource Music()
        {
            return World.Find("AudioManager").GetComponent<AudioSource>();
        }
    }

    public class PanTests
    {
        [Fact]
        public void DragOnGroundPansWithinTheMapCoastsAndMovesLayers()
        {
            World.StartGame();
            CameraManager cm = Singleton<CameraManager>.Instance;
            Transform cam = Camera.main.transform;
            Transform dist = World.Find("Map/DistLayer").transform;
            Transform sun = Items.Of(1010).transform;
            float x0 = cam.position.x, d0 = dist.position.x, s0 = sun.position.x;
            Assert.Equal("music_scene_day", Items.Music().clip.name);

            Vector2 p = World.Point(new Vector3(56.5f, -1f, 0));
            World.Press(p);
            World.Move(p - new Vector2(100, 0), 30);
            World.Release();
            World.Frames(30);
            Assert.Equal(x0 + 100 * cm.perWSize, cam.position.x, 2);
            Assert.NotEqual(d0, dist.position.x);
            Assert.NotEqual(s0, sun.position.x);
            Assert.Equal(cam.position.x - 1, World.Find("Wheel").transform.position.x, 3);

            // A fast flick coasts on after the finger lifts, up to the map's right limit.
            float x1 = cam.position.x;
            World.Press(p);
            World.Move(p - new Vector2(300, 0));
            World.Release();
            World.Frames(10);
            Assert.True(cam.position.x > x1 + 300 * cm.perWSize, "no coast");
            World.Frames(600);
            Assert.Equal(130f - cm.wSize, cam.position.x, 3);
            Assert.Equal("music_scene_2", Items.Music().clip.name);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
