/*
 * Drives the game scene from a freshly reset world through the splash, loading and title views,
 * then through start, hold-to-reset and back-to-title, and checks hierarchy paths, playing clips,
 * PlayerPrefs keys and Engine.Exceptions after each flow. Each test starts from World.Reset,
 * World.BootToTitle or World.StartGame, so no state from another test carries over. Frames only
 * advance through World.Frames and World.RunUntil, and every wait asserts that its condition was
 * reached. A view counts as loaded when its path under Canvas/UILayer resolves, and as destroyed
 * when the lookup returns null.
 */
using System.Collections.Generic;
using System.IO;
using Example;
using Game.Core;
using Game.Core.Loader;
using Game.Main.View.Scene;
using Game.Main.Model.Scene;
using Game.Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J1-J4, J13: boot, splash, title, start, reset and back to the title, through the boot scene.
    /// </summary>
    public class BootTests
    {
        /// <summary>
        /// Clip names on the AudioManager's sources that are playing now.
        /// </summary>
        static List<string> Playing()
        {
            List<string> names = new List<string>();
            GameObject root = World.Find("AudioManager");
            // With no AudioManager object the list stays empty instead of failing. A source counts
            // only while it has a clip and isPlaying is true, so a clip that has finished drops
            // out of the result.
            if (root != null)
                foreach (AudioSource s in root.GetComponents<AudioSource>())
                    if (s.clip != null && s.isPlaying) names.Add(s.clip.name);
            return names;
        }

        [Fact]
        public void BootsThroughTheSplashToTheTitle()
        {
            World.Reset();
            int parsed = 0;
            // The handler is bound before Boot so that the counter covers every game.parse_config
            // raised during boot, and the test then expects exactly one.
            ConfigManager.Instance.Bind("game.parse_config", e => parsed++);
            Boot.GameScene();
            // At the default 1/60 s step, 300 frames allow five seconds for the splash icon to
            // appear.
            Assert.True(World.RunUntil(() => World.Find("Canvas/UILayer/SplashView/Icon") != null, 300));
            Assert.Equal(1, parsed);
            Assert.NotNull(AssetBundleManager.Instance.manifest);
            Assert.NotNull(AssetBundleManager.Instance.font);

            // The icon walks; four points light up in turn, each with its sound.
            List<string> sounds = new List<string>();
            // Kept as the starting x and never updated, so any later frame with the icon to the
            // right of its start counts as walking.
            float lastX = World.Find("Canvas/UILayer/SplashView/Icon").transform.position.x;
            bool walked = false;
            // The -1 means the title has not been seen yet. A real alpha lies between 0 and 1, so
            // the first reading replaces it.
            float alphaWhenTitleOpened = -1;
            // Sounds are collected once each, in the order first heard. A point clip that keeps
            // playing over several frames is not added twice, so the list also checks the
            // sequence.
            while (World.Find("Canvas/UILayer/SplashView") != null)
            {
                foreach (string n in Playing())
                    if (n.StartsWith("sound_bug_point_") && !sounds.Contains(n)) sounds.Add(n);
                GameObject icon = World.Find("Canvas/UILayer/SplashView/Icon");
                walked |= icon.transform.position.x > lastX;
                World.Frames(1);
                // Ends the loop with a failure instead of spinning forever if the splash is never
                // destroyed.
                Assert.True(Engine.frameCount < 800, "splash never closed");
            }
            Assert.True(walked);
            Assert.Equal(new[] { "sound_bug_point_1", "sound_bug_point_2", "sound_bug_point_3", "sound_bug_point_4" }, sounds);

            // Loading fades in fully before the title opens under it, then fades out and goes.
            Assert.True(World.RunUntil(() =>
            {
                // Samples the loading alpha only on the first frame MainView exists, which shows
                // whether the title opened under a fully faded-in loading view.
                if (alphaWhenTitleOpened < 0 && World.Find("Canvas/UILayer/MainView") != null)
                    alphaWhenTitleOpened = World.Find("Canvas/UILayer/LoadingView").GetComponent<CanvasGroup>().alpha;
                return World.Find("Canvas/UILayer/LoadingView") == null;
            }, 600));
            // The 0.999 margin absorbs float rounding at the end of the fade.
            Assert.True(alphaWhenTitleOpened >= 0.999f, "loading alpha " + alphaWhenTitleOpened);
            Assert.True(World.Active("Canvas/UILayer/MainView/BtnStart"));
            Assert.Contains("music_main_view", Playing());

            // Losing focus before the game has started saves nothing.
            Engine.SetFocus(false);
            World.Frames(1);
            // The map key is absent here because the game never started, so focus loss had nothing
            // to write.
            Assert.False(PlayerPrefs.HasKey("map"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PressingTheSplashClosesItEarly()
        {
            World.Reset();
            Boot.GameScene();
            Assert.True(World.RunUntil(() => World.Find("Canvas/UILayer/SplashView/CloseMask") != null, 300));
            // The frame count is taken before the click, so the 250-frame bound covers closing the
            // splash plus the whole loading fade in and out.
            int start = Engine.frameCount;
            World.Click("Canvas/UILayer/SplashView/CloseMask");
            // The walk alone takes 5.5 s (330 frames); the title comes well before it would end.
            Assert.True(World.RunUntil(() => World.Find("Canvas/UILayer/MainView") != null && World.Find("Canvas/UILayer/LoadingView") == null, 600));
            Assert.True(Engine.frameCount - start < 250, "took " + (Engine.frameCount - start));
            Assert.Null(World.Find("Canvas/UILayer/SplashView"));
            Assert.Contains("music_main_view", Playing());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void StartBuildsTheMapFromItsPlaceholders()
        {
            World.StartGame();
            // No save: every placeholder of map 1 became an item, plus the torch the stand creates.
            Transform items = World.Find("Map/SceneLayer/Item").transform;
            // Items sit under three layers, so the archive count is compared with the sum of their
            // Item children.
            Assert.Equal(Singleton<SceneModel>.Instance.itemArchiveData.Count,
                items.childCount + World.Find("Map/DistLayer/Item").transform.childCount + World.Find("Map/ForeLayer/Item").transform.childCount);
            // Item objects are named kind.id.index. The save entry for meat.1003.6 further down
            // carries id 1003 and index 6.
            Assert.NotNull(World.Find("Map/SceneLayer/Item/torch.1029.34"));
            Assert.NotNull(World.Find("Wheel"));
            Assert.NotNull(World.Find("GamePoolManager/efc_click"));
            // The last argument is the number of decimal places compared, here three.
            Assert.Equal(57.54f, Camera.main.transform.position.x, 3);
            // The map's sun makes it day.
            Assert.Equal(0.7f, World.Find("Light").GetComponent<Light>().intensity, 3);
            Assert.Null(World.Find("Canvas/UILayer/MainView"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HoldingResetClearsTheSaveAndReleasingEarlyDoesNot()
        {
            // The directory returned by Reset is passed to BootToTitle, so the boot sees the
            // PlayerPrefs and SaveManager values set just below.
            string dir = World.Reset();
            PlayerPrefs.SetString("map", "[]");
            SaveManager.Instance.cameraPosition = 70f;
            SaveManager.Instance.isOpenOrigami = true;
            SaveManager.Instance.origamiArchive = "1001";
            World.BootToTitle(dir);
            List<ItemArchiveData> archive = Singleton<SceneModel>.Instance.itemArchiveData;
            // One extra entry lets the test tell a cleared archive from an untouched one.
            archive.Add(new ItemArchiveData());
            UnityEngine.UI.Image ring = World.Find("Canvas/UILayer/MainView/BtnReset/BG").GetComponent<UnityEngine.UI.Image>();

            // Let go after half a second: the ring empties, nothing is cleared.
            World.Press(World.Point("Canvas/UILayer/MainView/BtnReset"));
            // Thirty frames is half a second, and a fill between 0.3 and 0.7 matches a ring that
            // fills over about one second.
            World.Frames(30);
            Assert.InRange(ring.fillAmount, 0.3f, 0.7f);
            World.Release();
            // After an early release the ring drains back to zero on its own, and nothing is
            // cleared.
            Assert.True(World.RunUntil(() => ring.fillAmount == 0f, 120));
            Assert.True(PlayerPrefs.HasKey("map") && PlayerPrefs.HasKey("cameraPosition"));
            Assert.Single(archive);

            // Hold over a second: the ring fills and the saves go, except the collected origami.
            World.Press(World.Point("Canvas/UILayer/MainView/BtnReset"));
            // Seventy frames is about 1.17 s, past the full fill.
            World.Frames(70);
            World.Release();
            foreach (string key in new[] { "map", "cameraPosition", "isSetCameraPosition", "isOpenOrigami" })
                Assert.False(PlayerPrefs.HasKey(key), key);
            // origamiArchive survives the reset while the other four keys are deleted.
            Assert.Equal("1001", PlayerPrefs.GetString("origamiArchive"));
            Assert.Empty(archive);
            // The Mask must be inactive again before input reaches the title.
            Assert.True(World.RunUntil(() => ring.fillAmount == 0f && !World.Active("Canvas/UILayer/MainView/Mask"), 300));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BackSavesClearsTheSceneAndStartRebuildsItFromTheSave()
        {
            World.StartGame();
            string meat = "Map/SceneLayer/Item/meat.1003.6";
            World.Drag(World.Point(meat), World.Point(new Vector3(55.6f, 0f, 0f)));
            // Waits until the dragged meat has dropped to about y = -3 and stopped, so the x read
            // next is its resting place.
            Assert.True(World.RunUntil(() => World.Find(meat).transform.position.y <= -2.99f, 300));
            float x = World.Find(meat).transform.position.x;

            World.Click("Canvas/UILayer/GameView/BtnBack");
            Assert.True(World.RunUntil(() => World.Active("Canvas/UILayer/LoadingView"), 30));
            // The save stores x as a quoted string with three decimals. For example, a resting x
            // of 55.6 is written as "55.600".
            Assert.Contains("\"id\":1003,\"index\":6,\"x\":\"" + x.ToString("F3") + "\"", PlayerPrefs.GetString("map"));
            Assert.True(World.RunUntil(() => World.Find("Canvas/UILayer/MainView") != null && World.Find("Canvas/UILayer/LoadingView") == null, 600));
            // Going back destroys the map, the wheel and the pooled click effect, so the next
            // start must rebuild all three.
            Assert.Null(World.Find("Map"));
            Assert.Null(World.Find("Wheel"));
            Assert.Null(World.Find("GamePoolManager/efc_click"));

            World.Click("Canvas/UILayer/MainView/BtnStart");
            Assert.True(World.RunUntil(() => World.Active("Canvas/UILayer/GameView") && World.Find("Canvas/UILayer/LoadingView") == null, 2000));
            // The rebuilt meat must sit at the saved x to three decimals, the precision F3 keeps
            // in the save.
            Assert.Equal(x, World.Find(meat).transform.position.x, 3);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ADestroyedViewLoadsAgainAndLoadersOfOneBundleGetTheAssetsTheyName()
        {
            World.BootToTitle();
            // Built on the live SceneController, which WeatherTests.Scene reads by reflection.
            ValidationView check = new ValidationView(WeatherTests.Scene());
            check.Open();
            Assert.True(World.RunUntil(() => check.IsOpen, 60));
            // Close(true) destroys the view object, so the second Open has to load it again rather
            // than reactivate it.
            check.Close(true);
            World.Frames(1);
            Assert.Null(World.Find("Canvas/UILayer/ValidationView"));
            check.Open();
            Assert.True(World.RunUntil(() => check.IsOpen, 60));

            // Two loaders of one bundle, in flight together, each get the asset they name.
            string dir = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(dir);
            // The file lists two prefab assets in one bundle named pair, whose root objects are
            // named a and b.
            File.WriteAllText(Path.Combine(dir, "pair"), "{\"assets\": [{\"name\": \"a.prefab\", \"type\": \"GameObject\", \"root\": {\"name\": \"a\"}},"
                + " {\"name\": \"b.prefab\", \"type\": \"GameObject\", \"root\": {\"name\": \"b\"}}]}");
            // Points the loaders at the temporary bundle directory. The finally block resets it to
            // null so later tests do not read from here.
            Application.streamingAssetsPath = dir;
            try
            {
                ResourceLoader a = new ResourceLoader("pair", "a.prefab"), b = new ResourceLoader("pair", "b.prefab");
                // Both loads start before either finishes, so each loader must still receive its
                // own asset and not the other one.
                a.Load();
                b.Load();
                Assert.True(World.RunUntil(() => a.resource != null && b.resource != null, 60));
                Assert.Equal("a", a.resource.name);
                Assert.Equal("b", b.resource.name);
            }
            finally
            {
                Application.streamingAssetsPath = null;
            }
            Assert.Empty(Engine.Exceptions);
        }
    }
}
