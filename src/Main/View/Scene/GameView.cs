/*
 * Scene overlay with a back button, a book button and a mask, loaded from its prefab through
 * BaseView. OnLoaded finds the three children, gives each button a ButtonObject set up with the
 * two scale limits, and hooks up pointer down, exit, up and click. The down, exit and up handlers
 * only play a sound and zoom the buttons. Clicks hand off to the SceneController: back returns to
 * the main view, and book calls OCPuzzleView(true).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Game.Core;
using Game.Manager;
using Game.Main.Controller;

namespace Game.Main.View.Scene
{
    public class GameView : BaseView
    {
        /** GameView控制器 */
        private SceneController clr;
        /** 返回按钮 */
        private GameObject btnBack;
        /** 返回按钮 */
        private BasicScript.Component.ButtonObject btnBackObj;
        /** 折叠书按钮 */
        private GameObject btnBook;
        /** 折叠书按钮 */
        private BasicScript.Component.ButtonObject btnBookObj;
        /** 遮罩层 */
        private GameObject mask;
        /** 最小缩放比例 */
        private const float MIN_SCALE = 0.625f;
        /** 最大缩放比例 */
        private const float MAX_SCALE = 0.8f;

        public GameView(SceneController clr) : base("prefabs/ui/scene/gameview", UIManager.Instance.uiLayer)
        {
            // Must be set before Open, because BaseView.Load passes it to the loader.
            viewName = "GameView";
            this.clr = clr;
        }

        protected override void OnLoaded()
        {
            //返回按钮
            btnBack = GetChild("BtnBack").gameObject;
            btnBackObj = btnBack.AddComponent<BasicScript.Component.ButtonObject>();
            btnBackObj.InitParams(MAX_SCALE, MIN_SCALE);
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerDown,OnBtnBackDown);
            // Exit and up both call ZoomOut, so dragging the pointer off a pressed button also
            // restores it.
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerExit, OnBtnBackExit);
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerUp, OnBtnBackUp);
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerClick, OnBtnBackClick);

            btnBook = GetChild("BtnBook").gameObject;
            btnBookObj = btnBook.AddComponent<BasicScript.Component.ButtonObject>();
            btnBookObj.InitParams(MAX_SCALE, MIN_SCALE);
            UIEventSystem.Get(btnBook).AddEventListener(EventTriggerType.PointerDown, OnBtnBookDown);
            UIEventSystem.Get(btnBook).AddEventListener(EventTriggerType.PointerExit, OnBtnBookExit);
            UIEventSystem.Get(btnBook).AddEventListener(EventTriggerType.PointerUp, OnBtnBookUp);
            UIEventSystem.Get(btnBook).AddEventListener(EventTriggerType.PointerClick, OnBtnBookClick);

            mask = GetChild("Mask").gameObject;
        }

        //点击返回按钮-down
        private void OnBtnBackDown(BaseEventData evt)
        {
            btnBackObj.ZoomIn();
            // The press sound plays on pointer down, before any click is confirmed.
            AudioManager.Instance.PlaySound("sound_btn_start");
        }

        //点击返回按钮-exit
        private void OnBtnBackExit(BaseEventData evt)
        {
            btnBackObj.ZoomOut();
        }

        //点击返回按钮-up
        private void OnBtnBackUp(BaseEventData evt)
        {
            btnBackObj.ZoomOut();
        }

        //点击返回按钮
        private void OnBtnBackClick(BaseEventData evt)
        {
            clr.BackToMainView();
        }

        //点击折叠书按钮-down
        private void OnBtnBookDown(BaseEventData evt)
        {
            AudioManager.Instance.PlaySound("sound_btn_start");
            btnBookObj.ZoomIn();
        }

        //点击折叠书按钮-exit
        private void OnBtnBookExit(BaseEventData evt)
        {
            btnBookObj.ZoomOut();
        }

        //点击折叠书按钮-up
        private void OnBtnBookUp(BaseEventData evt)
        {
            btnBookObj.ZoomOut();
        }

        public void CanOperate(bool val)
        {
            // mask is assigned only in OnLoaded, so calling this before the prefab has loaded
            // throws on null.
            mask.SetActive(val);
        }

        public override void Open()
        {
            // Before the first load the buttons are still null, so only a reopened view is reset.
            // Each button goes back to MIN_SCALE, with z set to 0, in case it was left zoomed when
            // the view closed.
            if (btnBack != null)
            {
                btnBack.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE);
            }
            if (btnBook != null)
            {
                btnBook.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE);
            }
            base.Open();
        }

        //点击折叠书按钮
        private void OnBtnBookClick(BaseEventData evt)
        {
            clr.OCPuzzleView(true);
        }
    }
}
