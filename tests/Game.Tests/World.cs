using System;
using System.IO;
using System.Reflection;
using BasicScript;
using Example;
using Game.Component.Item;
using Game.Core;
using UnityEngine;
using Xunit;

// The game keeps its state in statics (singletons, the global bus), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A fresh world per test: the stand-in and the game's statics cleared, PlayerPrefs in a new temporary
    /// folder, the example's boot scene, and pointer helpers that go through the stand-in's input.
    /// </summary>
    public static class World
    {
        /// <summary>
        /// Clears everything a previous test left and points PlayerPrefs at a new folder (or the given one).
        /// </summary>
        public static string Reset(string dataDir = null, PlatformType platform = PlatformType.WINDOWS)
        {
            Engine.Reset();
            foreach (Type t in typeof(Client).Assembly.GetTypes())
            {
                Type b = t.BaseType;
                if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>))
                    b.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            typeof(GlobalEventSystem).GetField("events", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new EventObject("GlobalEventSystem"));
            Client.Instance = null;
            BaseItem.curDragIndex = 0;
            Store.AppStore.AnswerPaidForTest(false);
            ClientConfig.PLATFORM = platform;
            UnityEngine.Random.InitState(1);
            if (dataDir == null)
            {
                dataDir = Path.Combine(Path.GetTempPath(), "forest-tests", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dataDir);
            }
            Application.persistentDataPath = dataDir;
            return dataDir;
        }

        /// <summary>
        /// A fresh world with the boot scene; runs until the title (MainView) is up and the loading view gone.
        /// </summary>
        public static string BootToTitle(string dataDir = null, PlatformType platform = PlatformType.WINDOWS)
        {
            dataDir = Reset(dataDir, platform);
            Boot.GameScene();
            Assert.True(RunUntil(() => Find("Canvas/UILayer/MainView") != null && Find("Canvas/UILayer/LoadingView") == null, 1500),
                "title not reached");
            return dataDir;
        }

        /// <summary>
        /// Boots, presses BtnStart and runs until the game view is open with the scene built.
        /// </summary>
        public static string StartGame(string dataDir = null, PlatformType platform = PlatformType.WINDOWS)
        {
            dataDir = BootToTitle(dataDir, platform);
            Click("Canvas/UILayer/MainView/BtnStart");
            Assert.True(RunUntil(() => Active("Canvas/UILayer/GameView") && Find("Canvas/UILayer/LoadingView") == null, 2000),
                "game view not reached");
            return dataDir;
        }

        public static void Frames(int n)
        {
            Engine.Step(n);
        }

        /// <summary>
        /// Steps frames until the condition holds; false if it never did within the limit.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Engine.Step();
            }
            return condition();
        }

        public static GameObject Find(string path)
        {
            return Program.Find(path);
        }

        public static bool Active(string path)
        {
            GameObject go = Find(path);
            return go != null && go.activeInHierarchy;
        }

        /// <summary>
        /// The screen point of an object (canvas camera for UI paths, else the main camera).
        /// </summary>
        public static Vector2 Point(string path)
        {
            Vector2 p;
            Assert.True(Program.ScreenPoint(path, out p), "no object " + path);
            return p;
        }

        /// <summary>
        /// The screen point of a world position through the main camera.
        /// </summary>
        public static Vector2 Point(Vector3 world)
        {
            return Camera.main.WorldToScreenPoint(world);
        }

        public static void Press(Vector2 p)
        {
            Engine.PointerDown(p);
            Engine.Step();
        }

        public static void Move(Vector2 p, int frames = 1)
        {
            Engine.PointerMove(p);
            Engine.Step(frames);
        }

        public static void Release()
        {
            Engine.PointerUp();
            Engine.Step();
        }

        /// <summary>
        /// Press and release on an object, a frame each.
        /// </summary>
        public static void Click(string path)
        {
            Press(Point(path));
            Release();
        }

        /// <summary>
        /// Drags from one screen point to another in steps, then releases.
        /// </summary>
        public static void Drag(Vector2 from, Vector2 to, int steps = 10)
        {
            Press(from);
            for (int i = 1; i <= steps; i++)
                Move(Vector2.Lerp(from, to, i / (float)steps));
            Release();
        }
    }
}
