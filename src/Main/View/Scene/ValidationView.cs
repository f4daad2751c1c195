/*
 * Shows an age gate where the player taps digit buttons to enter a birth year; the button named X
 * clears the previous slot. When the fourth digit is entered, the slots are joined into a year and
 * compared with the current year. A result from 14 to 120 runs the purchase or the restore chosen
 * by validationType; otherwise a bird animation plays. In either case the controller is asked to
 * close the view after a short delay.
 */
using Game.Main.Controller;
using Game.Core;
using Game.Core.Loader;
using Game.Main.Event;
using Game.Main.Model.Scene;
using Game.Manager;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;

namespace Game.Main.View.Scene
{
    public class ValidationView : BaseView
    {
        private SceneController clr;
        //年份输入框
        private Text[] numTxts;
        //验证类型 1：解锁全部拼图 2：恢复购买
        public int validationType;
        //当前数字行下标
        public int curNumIndex;
        public ValidationView(SceneController clr):base("prefabs/ui/scene/validationview",UIManager.Instance.uiLayer)
        {
            viewName = "ValidationView";
            this.clr = clr;
        }
        protected override void OnLoaded()
        {
            GameObject btnClose = GetChild("BtnClose").gameObject;
            UIEventSystem.Get(btnClose).AddEventListener(EventTriggerType.PointerClick,OnBtnCloseClick);

            Transform years = GetChild("Year");
            int numCount = years.childCount;
            numTxts = new Text[numCount];
            for (int i = 0; i < numCount; i++)
            {
                numTxts[i] = years.GetChild(i).GetComponent<Text>();
                numTxts[i].text = string.Empty;
            }
            Transform nums = GetChild("Nums");
            numCount = nums.childCount;
            for (int i = 0; i < numCount; i++)
            {
                // Each button's GameObject name is the text it writes into a slot, so the digit
                // buttons must be named by their digit.
                GameObject btn = nums.GetChild(i).gameObject;
                UIEventSystem.Get(btn).AddEventListener(EventTriggerType.PointerClick,
                (BaseEventData evt)=> { 
                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
                    if (btn.name.Equals("X"))
                    {
                        if (curNumIndex > 0)
                        {
                            curNumIndex--; 
                            if (curNumIndex < numTxts.Length)
                            {
                                numTxts[curNumIndex].text = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        if (curNumIndex < numTxts.Length)
                        {
                            numTxts[curNumIndex].text = btn.name;
                        }
                        curNumIndex++;
                        // Validation runs when the counter reaches 4. This is a fixed count that
                        // does not depend on how many slots the Year container holds.
                        if (curNumIndex >= 4)
                        {
                            ValidateAge(GetYear());
                        }
                    }
                });
            }
        }
        private int GetYear()
        {
            string val = string.Empty;
            for (int i = 0; i < numTxts.Length; i++)
            {
                val += numTxts[i].text;
            }
            // Concatenates every slot's text in order, so slots holding 0, 4, 2 and 7 give 427. An
            // empty slot adds nothing to the string.
            return int.Parse(val);
        }
        private void ValidateAge(int year)
        {
            // The Mask child is switched on as soon as a full entry is checked, and nothing here
            // switches it off again.
            GetChild("Mask").gameObject.SetActive(true);
            // The year comes from the yyyy:MM:dd form of the local clock; only the first field is
            // used.
            string[] str = DateTime.Now.ToString("yyyy:MM:dd").Split(':');
            int curYear = int.Parse(str[0]);
            // Age is a difference of whole years, ignoring month and day. A year 13 before the
            // current one is rejected, one 14 before is accepted, and acceptance holds up to 120.
            int value = curYear - year;
            //14~120
            if (value > 13 && value < 121)
            {
                Client.Instance.StartCoroutine(PlayValidateResultAnim(true));
            }
            else
            {
                Client.Instance.StartCoroutine(PlayValidateResultAnim(false));
            }
        }
        private IEnumerator PlayValidateResultAnim(bool val)
        {
            if (val)
            {
                // On success, waits half a second. validationType 1 starts the unlock purchase, 2
                // restores purchases, and any other value only closes the view.
                yield return new WaitForSeconds(0.5f);
                if (validationType == 1)
                {
                    PurchasingManager.Instance.InitiatePurchase("com.example.forest.puzzlefree.unlockpuzzle");
                }
                else if (validationType == 2)
                {
                    PurchasingManager.Instance.RestorePurchases();
                }
                clr.OCValidationView();
            }
            else
            {
                // On failure, the Bird child's default Animation plays and the view closes 0.6
                // seconds later.
                GetChild("Bird").GetComponent<Animation>().Play();
                yield return new WaitForSeconds(0.6f);
                clr.OCValidationView();
            }
        }
        private void OnBtnCloseClick(BaseEventData evt)
        {
            Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
            clr.OCValidationView();
        }
    }
}
