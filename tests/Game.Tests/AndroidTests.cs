using System;
using System.IO;
using System.Reflection;
using BasicScript;
using Game.Core;
using Game.Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J15: the Android builds: crash reporting and ads at boot, the banner and interstitials, and the recharge
    /// build's purchasing manager and load cap.
    /// </summary>
    public class AndroidTests
    {
        /// <summary>Runs the action with standard output (the stand-ins' Debug.Log) caught.</summary>
        static string Log(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter w = new StringWriter();
            Console.SetOut(w);
            try { action(); }
            finally { Console.SetOut(old); }
            return w.ToString();
        }

        static int Count(string log, string call)
        {
            return log.Split(call).Length - 1;
        }

        [Fact]
        public void AdsAtBootBannerAtSceneStartInterstitialOnPlacement()
        {
            string boot = Log(() => World.BootToTitle(platform: PlatformType.ANDROID));
            Assert.Contains("BuglyAgent.InitWithAppId", boot);
            Assert.Contains("BuglyAgent.EnableExceptionHandler", boot);
            Assert.Contains("admob.initAdmob", boot);
            Assert.Contains("admob.setGender(FEMAIL)", boot);
            Assert.DoesNotContain("showBannerRelative", boot);

            string game = Log(() =>
            {
                World.Click("Canvas/UILayer/MainView/BtnStart");
                Assert.True(World.RunUntil(() => World.Active("Canvas/UILayer/GameView"), 2000));
                World.Frames(120);
            });
            Assert.Equal(1, Count(game, "admob.showBannerRelative(Banner, TOP_CENTER, 0, defaultBanner)"));
            // One request however many frames pass: the flag holds it until an ad is shown.
            Assert.Equal(1, Count(game, "admob.loadInterstitial()"));

            // Opening a puzzle is a placement: the ad loaded at the scene's start is shown, then the next is asked for.
            string place = Log(() =>
            {
                World.Click("Wheel/BtnBook/CloseSmall");
                World.Click("Wheel/Items/6/1002");
                World.Frames(30);
            });
            Assert.True(World.Active("Canvas/UILayer/PuzzleView"));
            Assert.Contains("admob.isInterstitialReady() -> true\n", place.Replace("\r", ""));
            Assert.Equal(1, Count(place, "admob.showInterstitial()"));
            Assert.Equal(1, Count(place, "admob.loadInterstitial()"));
            Assert.True(place.IndexOf("admob.showInterstitial()") < place.IndexOf("admob.loadInterstitial()"));
            Assert.Null(typeof(Singleton<PurchasingManager>).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RechargeBuildMakesPurchasingAtBootAndLoadsThreeAtOnce()
        {
            int most = 0;
            string log = Log(() =>
            {
                World.Reset(platform: PlatformType.ANDROID_RECHARGE);
                Example.Boot.GameScene();
                Engine.Step();
                Assert.NotNull(typeof(Singleton<PurchasingManager>).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
                World.RunUntil(() => World.Active("Canvas/UILayer/MainView"), 1500);
                World.Click("Canvas/UILayer/MainView/BtnStart");
                Assert.True(World.RunUntil(() =>
                {
                    most = Math.Max(most, AssetBundleManager.Instance.loadingResNum);
                    return World.Active("Canvas/UILayer/GameView") && World.Find("Canvas/UILayer/LoadingView") == null;
                }, 3000));
            });
            // The scene asks for many models at once; the cap holds them to three.
            Assert.Equal(3, most);
            Assert.Contains("BuglyAgent.InitWithAppId", log);
            Assert.DoesNotContain("admob.", log);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
