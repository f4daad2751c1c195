/*
 * Reaches the scene controller through reflection on Client's private sceneClr field, then checks
 * the rain and thunder effects it plays. It checks the rain's placement, rotation, radius and
 * lifetime, and the thunder's layer, sound and lifetime. Seed picks a random seed whose first
 * Range(0, 100) falls on the chosen side of 50, so the thunder's fire roll can be checked both
 * ways. Scene is also used by BootTests to build a ValidationView.
 */
using System.Linq;
using System.Reflection;
using Game.Component;
using Game.Component.Item;
using Game.Main.Controller;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J20: the rain and thunder effects through SceneController's public calls.
    /// </summary>
    public class WeatherTests
    {
        internal static SceneController Scene()
        {
            // NonPublic and Instance flags are needed because sceneClr is a private instance field
            // of the Client singleton.
            return (SceneController)typeof(Client).GetField("sceneClr", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Client.Instance);
        }

        /// <summary>
        /// A seed whose first Random.Range(0, 100) is below 50 or not, as asked.
        /// </summary>
        private static int Seed(bool below50)
        {
            // Returns the smallest seed that works. The caller reseeds with it right before the
            // thunder.
            for (int seed = 0; ; seed++)
            {
                Random.InitState(seed);
                if (Random.Range(0, 100) < 50 == below50)
                    return seed;
            }
        }

        private static bool Burning(Transform tree)
        {
            // A tree burns only while its efc_fire_1 child exists and is active.
            Transform fire = tree.Find("efc_fire_1");
            return fire != null && fire.gameObject.activeSelf;
        }

        [Fact]
        public void RainFallsOverTheViewAndThunderSetsATreeOnFireHalfTheTime()
        {
            World.StartGame();
            SceneController scene = Scene();

            scene.PlayRainEfc(new Vector2(60f, 4f));
            Transform rain = World.Find("efc_rain").transform;
            Assert.Equal(new Vector3(60f, 4f, 0f), rain.position);
            Assert.Equal(180f, rain.localRotation.eulerAngles.x, 3);
            // The radius is 5 times the 1280/720 aspect ratio, about 8.889.
            Assert.Equal(5f * 1280f / 720f, rain.GetComponent<ParticleSystem>().shape.radius, 3);
            // Still active after 290 frames but gone by 310, so the rain lasts between about 4.8
            // and 5.2 seconds.
            World.Frames(290);
            Assert.True(rain.gameObject.activeSelf);
            World.Frames(20);
            Assert.False(rain.gameObject.activeSelf);

            // Thunder on a tree: no fire when the roll is 50 or more, fire when it is below.
            Transform tree = Engine.AllObjects.Select(g => g.GetComponent<TreeItem>()).First(t => t != null).transform;
            foreach (bool below50 in new[] { false, true })
            {
                int seed = Seed(below50);
                // Reseeding just before PlayThunderEfc makes the next Range(0, 100) match the side
                // chosen by Seed.
                Random.InitState(seed);
                scene.PlayThunderEfc(tree.position);
                Transform thunder = World.Find("efc_thunder").transform;
                Assert.Equal(16, thunder.gameObject.layer);
                Assert.NotNull(thunder.GetComponent<ThunderBehaviour>());
                World.Frames(2);
                Assert.Equal(below50, Burning(tree));
                Assert.Contains(World.Find("AudioManager").GetComponents<AudioSource>(),
                    s => s.clip != null && s.clip.name == "sound_thunder" && s.isPlaying);
                // The thunder is still active after 27 frames and gone by 32, so it lasts about
                // half a second.
                World.Frames(25);
                Assert.True(thunder.gameObject.activeSelf);
                World.Frames(5);
                Assert.False(thunder.gameObject.activeSelf);
            }
            Assert.Empty(Engine.Exceptions);
        }
    }
}
