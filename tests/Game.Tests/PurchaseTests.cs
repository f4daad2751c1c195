/*
 * Walks the iOS unlock flow: a locked item on the wheel opens PurchaseView, its buttons open
 * ValidationView, and a four-digit birth year typed on its keypad decides whether the store is
 * asked. StartIos binds recorders for game.validation and game.purchasing_result after the game
 * has started, so only events from the test are counted. Open and Type act through clicks on
 * hierarchy paths. YearText reads the four year digit slots. Each test checks the recorded events
 * together with the views, the lock children and is_unlock_puzzle.
 */
using System;
using System.Collections.Generic;
using BasicScript;
using Game.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J12: the iOS unlock purchase, from a locked wheel item through the purchase view and the age check
    /// to the store stand-in.
    /// </summary>
    public class PurchaseTests
    {
        /// <summary>
        /// Path prefixes of the purchase and validation views, used by every lookup below.
        /// </summary>
        const string P = "Canvas/UILayer/PurchaseView";
        const string V = "Canvas/UILayer/ValidationView";

        /// <summary>
        /// Starts the iOS game, opens the wheel and records every game.validation and game.purchasing_result.
        /// </summary>
        static List<object> StartIos(out List<object> validations)
        {
            World.StartGame(platform: PlatformType.IOS);
            List<object> results = new List<object>(), vals = new List<object>();
            GlobalEventSystem.Bind("game.purchasing_result", e => results.Add(e.Parameters));
            GlobalEventSystem.Bind("game.validation", e => vals.Add(e.Parameters));
            // The out parameter hands back the validation list, while the return value carries the
            // purchasing results.
            validations = vals;
            World.Click("Wheel/BtnBook/CloseSmall");
            return results;
        }

        /// <summary>Taps a button and waits until the view it opens has loaded.</summary>
        static void Open(string button, string view)
        {
            World.Click(button);
            Assert.True(World.RunUntil(() => World.Active(view + "/BtnClose"), 60), view + " not open");
        }

        /// <summary>Taps the keypad keys of the view's Nums, one per character.</summary>
        static void Type(string keys)
        {
            foreach (char c in keys)
                World.Click(V + "/Nums/" + c);
        }

        static string YearText()
        {
            // Each of the four slots is followed by a bar, so "1|9|||" means two digits were
            // entered and two slots are empty.
            string s = "";
            for (int i = 0; i < 4; i++)
                s += World.Find(V + "/Year").transform.GetChild(i).GetComponent<UnityEngine.UI.Text>().text + "|";
            return s;
        }

        [Fact]
        public void LockedItemOpensPurchaseAndTheStoreAnswersNotPaid()
        {
            List<object> validations;
            List<object> results = StartIos(out validations);
            for (int slot = 0; slot < 8; slot++)
            {
                Transform c = World.Find("Wheel/Items/" + slot).transform;
                string id = c.GetChild(0).name;
                // Child 0 of each slot is named by its item id and child 1 is the lock. Every slot
                // except 1001 and 1027 shows its lock.
                Assert.Equal(id != "1001" && id != "1027", c.GetChild(1).gameObject.activeSelf);
            }

            Open("Wheel/Items/6/1002", P);
            Assert.Contains("$2.99", World.Find(P + "/BtnPurchase/Text").GetComponent<UnityEngine.UI.Text>().text);

            Open(P + "/BtnPurchase", V);
            Type("199X");
            // After typing 199X the slots hold only 1 and 9, and the 80 typed next fills all four.
            Assert.Equal("1|9|||", YearText());
            Type("80");
            World.Frames(40);
            // A valid year records validation 1, and the store answers false. The validation view
            // closes, the purchase view stays open and the item stays locked.
            Assert.Equal(new object[] { 1 }, validations);
            Assert.Equal(new object[] { false }, results);
            Assert.Null(World.Find(V));
            Assert.True(World.Active(P));
            Assert.True(World.Active("Wheel/Items/6/Lock"));
            Assert.Equal(0, PlayerPrefs.GetInt("is_unlock_puzzle"));

            Open(P + "/BtnRestorePurchase", V);
            // A birth year five years ago gives an age of 5. The bird animation plays, validation
            // 2 is recorded, and no new purchasing result arrives.
            Type((DateTime.Now.Year - 5).ToString());
            Assert.True(World.Find(V + "/Bird").GetComponent<Animation>().isPlaying);
            World.Frames(40);
            Assert.Null(World.Find(V));
            Assert.Equal(new object[] { 1, 2 }, validations);
            Assert.Single(results);

            Open(P + "/BtnPurchase", V);
            World.Click(V + "/BtnClose");
            World.Frames(2);
            Assert.Null(World.Find(V));
            World.Click(P + "/BtnClose");
            World.Frames(2);
            Assert.Null(World.Find(P));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OnlyAgesFourteenToOneHundredTwentyAskTheStore()
        {
            List<object> validations;
            List<object> results = StartIos(out validations);
            Open("Wheel/Items/6/1002", P);
            int year = DateTime.Now.Year;
            // The ages sit on both sides of each limit. Only 14 and 120 reach the store, which
            // accounts for the two false results, and D4 keeps every year at four key presses.
            foreach (int age in new[] { 13, 14, 120, 121 })
            {
                Open(P + "/BtnRestorePurchase", V);
                Type((year - age).ToString("D4"));
                bool bird = World.Find(V + "/Bird").GetComponent<Animation>().isPlaying;
                Assert.Equal(age == 13 || age == 121, bird);
                World.Frames(40);
                Assert.Null(World.Find(V));
            }
            Assert.Equal(new object[] { false, false }, results);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PaidAnswerUnlocksAndClosesBothViews()
        {
            List<object> validations;
            List<object> results = StartIos(out validations);
            Open("Wheel/Items/5/1003", P);
            // Set before the purchase so the store's answer to it is paid.
            Store.AppStore.AnswerPaidForTest(true);
            Open(P + "/BtnPurchase", V);
            Type("1990");
            World.Frames(40);
            Assert.Equal(new object[] { true }, results);
            Assert.Equal(1, PlayerPrefs.GetInt("is_unlock_puzzle"));
            Assert.Null(World.Find(P));
            Assert.Null(World.Find(V));
            // After the unlock, the lock child is hidden on every wheel slot, not only the one
            // bought.
            foreach (Transform c in World.Find("Wheel/Items").transform)
                Assert.False(c.GetChild(1).gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
