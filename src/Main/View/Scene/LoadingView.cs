/*
 * Plays the children of the "Bug" node as a looping frame animation and fades the whole view in or
 * out. OnLoaded gathers the frames and starts MainLoop on the client's coroutine runner. Each
 * frame, MainLoop advances the animation, ends a fade-in by firing an appear event, and after
 * CloseView fades the bugs and then the view before calling LoadingViewClosed on the scene
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Core;
using Game.Manager;
using Game.Main.Controller;
namespace Game.Main.View.Scene
{
	/// <summary>
	/// 加载界面
	/// 昆虫动画
	/// </summary>
	public class LoadingView : BaseView
	{
		private SceneController clr;
		private GameObject btnStart;
		private bool isClickStart;
		private float perIconVal;
		private CanvasGroup canvasGroup;
		private float canvasAlpha = 1f;
		private CanvasGroup bugCanvas;
		private GameObject[] bugImgs;
		private int curBugIndex;
		private float iconAlpha = 1f;
		private bool isAppear;
		private bool isClosing;
		private float appearSpeed;
		public LoadingView(SceneController clr) : base ("prefabs/ui/scene/loadingview", UIManager.Instance.uiLayer)
		{
			viewName = "LoadingView";
			this.clr = clr;
		}
		
		protected override void OnLoaded()
		{
			canvasGroup = transform.GetComponent<CanvasGroup>();
			// IsAppear may run before the view loads, so the alpha it chose is applied here.
			canvasGroup.alpha = canvasAlpha;
			Transform trans = transform.Find("Bug");
			bugCanvas = trans.GetComponent<CanvasGroup>();
			int num = trans.childCount;
			bugImgs = new GameObject[num];
			for(int i = 0; i < num; i++)
			{
				bugImgs[i] = trans.GetChild(i).gameObject;
			}
			Client.Instance.StartCoroutine(MainLoop());
		}
		
		/// <summary>
		/// A fade-in starts from alpha 0 and rises by speed per second, which takes 0.5 s at the
		/// default 2. A fade-out request simply shows the view at full alpha.
		/// </summary>
		public void IsAppear(bool val, float speed = 2f)
		{
			isAppear = val;
			if(isAppear)
			{
				canvasAlpha = 0f;
				appearSpeed = speed;
			}
			else
			{
				canvasAlpha = 1f;
			}
			if(canvasGroup != null)
			{
				canvasGroup.alpha = canvasAlpha;
			}
		}
		
		public System.Collections.IEnumerator MainLoop()
		{
			while(transform != null)
			{
				// Bug
				bugImgs[curBugIndex / 6].SetActive(false);
				// Each image stays for six loop passes. With three images the counter runs from 0
				// to 17, and values 6 to 11 show the second image.
				curBugIndex++;
				if(curBugIndex >= bugImgs.Length * 6)
				{
					curBugIndex = 0;
				}
				bugImgs[curBugIndex / 6].SetActive(true);
				
				// A running fade-in takes precedence over closing.
				if(isAppear)
				{
					canvasAlpha += Time.deltaTime * appearSpeed;
					canvasGroup.alpha = canvasAlpha;
					if(canvasAlpha >= 1f)
					{
						canvasAlpha = 1f;
						isAppear = false;
						Fire(new BaseEvent("game.loading_view_appear"));
					}
				}
				else if(isClosing)
				{
					if(iconAlpha > 0f)
					{
						iconAlpha -= Time.deltaTime * 2f;
						bugCanvas.alpha = iconAlpha;
					}
					// The whole view only starts fading once the bug group is below 0.4, about 0.3
					// s into closing.
					if(iconAlpha < 0.4f)
					{
						canvasAlpha -= Time.deltaTime * 2f;
						canvasGroup.alpha = canvasAlpha;
						if(canvasAlpha <= 0f)
						{
							clr.LoadingViewClosed();
						}
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		public void CloseView()
		{
			isClosing = true;
		}
	}
}
