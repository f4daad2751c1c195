/*
 * Shows the purchase dialog on the UI layer and wires its three buttons once the prefab has
 * loaded. Purchase and restore do no purchasing here: each plays a click sound and fires a global
 * "game.validation" event, with 1 for purchase and 2 for restore, and leaves the handling to
 * listeners. Close asks the scene controller to hide the view.
 */
using Game.Manager;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Game.Main.View.Scene
{
	/// <summary>
	/// PurchaseView
	/// </summary>
	public class PurchaseView : BaseView
	{
		Controller.SceneController clr;

		const int STEP_NUM = 9;

		public PurchaseView(Controller.SceneController clr) : base("prefabs/ui/scene/purchaseview", UIManager.Instance.uiLayer)
		{
			viewName = "PurchaseView";
			this.clr = clr;
		}

		protected override void OnLoaded()
		{
			Transform btnPurchase = GetChild("BtnPurchase");
			GameObject goBtnPurchase = btnPurchase.gameObject;
			UIEventSystem.Get(goBtnPurchase).AddEventListener(EventTriggerType.PointerClick, OnBtnPurchaseClick);
			// The label shows the unlock price from the purchasing manager, padded with spaces and
			// followed by an arrow.
			btnPurchase.Find("Text").GetComponent<Text>().text = "     "+PurchasingManager.Instance.unlockPuzzlePrice+"    >";

			Transform btnRestorePurchase = GetChild("BtnRestorePurchase");
			GameObject goBtnRestorePurchase = btnRestorePurchase.gameObject;
			UIEventSystem.Get(goBtnRestorePurchase).AddEventListener(EventTriggerType.PointerClick, OnBtnRestorePurchaseClick);

			Transform btnClose = GetChild("BtnClose");
			GameObject goBtnClose = btnClose.gameObject;
			UIEventSystem.Get(goBtnClose).AddEventListener(EventTriggerType.PointerClick, OnBtnCloseClick);
		}

		void OnBtnPurchaseClick(BaseEventData evt)
		{
			AudioManager.Instance.PlaySound("sound_btn_start");

			GlobalEventSystem.Fire(new BaseEvent("game.validation", 1));
		}

		void OnBtnRestorePurchaseClick(BaseEventData evt)
		{
			AudioManager.Instance.PlaySound("sound_btn_start");
			GlobalEventSystem.Fire(new BaseEvent("game.validation", 2));
		}

		void OnBtnCloseClick(BaseEventData evt)
		{
			clr.OCPurchaseView(false);
		}
		
	}
}
