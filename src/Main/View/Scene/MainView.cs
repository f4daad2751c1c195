/*
 * Drives the title screen: the first six children of LOGO wobble one after another, the TORRIRIA
 * node bobs, and the start button pulses after two idle seconds. Holding the reset button for
 * about a second clears progress through the scene controller. OnLoaded wires the pointer handlers
 * and starts MainLoop; each button animation is a separate coroutine on the client's runner that
 * runs until the view is gone or its flag is cleared. Handlers clear that flag before starting a
 * new coroutine, so an older animation of the same kind stops when it next checks it. The Mask
 * image is shown once start is released and while a reset plays out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Core;
using Game.Core.Loader;
using Game.Manager;
using Game.Main.Controller;
namespace Game.Main.View.Scene
{
	/// <summary>
	/// 主界面
	/// </summary>
	public class MainView : BaseView
	{
		/// <summary>
		/// Title screen: wobbling logo letters, bobbing "TORRIRIA" text, a start button that pulses
		/// after idling and a reset button that must be held to clear progress.
		/// </summary>
		private SceneController clr;
		private GameObject btnStart;
		private GameObject btnReset;
		private GameObject btnUnlock;
		private Image btnResetBG;
		private Image mask;
		private Transform btnResetIcon;
		private bool isClickStart;
		private bool isInBtnStartArea;
		private bool isInBtnResetArea;
		private AudioPlayer resetAudioPlayer;
		private Transform[] logoChars;
		private Transform logoTorriRia;
		/// <summary>
		/// Starting swing of each letter in degrees. Every turn scales it by 0.8 and flips its
		/// sign.
		/// </summary>
		private const float SHAKE_ANGLE = 6f;
		private float shakeAngle = SHAKE_ANGLE;
		private float curAngle;
		/// <summary>
		/// Counts completed downward swings of the current letter. At 1 the letter is reset and the
		/// next one starts.
		/// </summary>
		private int shakeStage;
		private bool isUp = true;
		private int logoCharIndex;
		private float torriRiaY;
		/// <summary>
		/// Idle timer for the start button; values from 2 to 2.3 drive the pulse.
		/// </summary>
		private float waitTipsTime;
		/// <summary>
		/// Cleared to stop a running fill or unfill. Each of those coroutines sets it again after
		/// its first frame wait.
		/// </summary>
		private bool isBtnResetFillAnimPlaying;
		private float rotateTime;
		private bool isBtnResetAnimPlaying;
		private bool isBtnStartAnimPlaying;
		public MainView(SceneController clr) : base ("prefabs/ui/scene/mainview", UIManager.Instance.uiLayer)
		{
			viewName = "MainView";
			this.clr = clr;
		}
		
		protected override void OnLoaded()
		{
			btnStart = GetChild("BtnStart").gameObject;
			UIEventSystem.Get(btnStart).AddEventListener(EventTriggerType.PointerDown, OnBtnStartDown);
			UIEventSystem.Get(btnStart).AddEventListener(EventTriggerType.PointerUp, OnBtnStartUp);
			UIEventSystem.Get(btnStart).AddEventListener(EventTriggerType.PointerExit, OnBtnStartExit);
			Transform logo = GetChild("LOGO");
			// When CameraManager's whScale is under 1.6, the whole logo is drawn at 0.46 scale.
			if(CameraManager.Instance.whScale < 1.6f)
			{
				logo.localScale = new Vector3(0.46f, 0.46f, 1f);
			}
			// The LOGO node needs at least six children; the first six are the letters MainLoop
			// wobbles in turn.
			logoChars = new Transform[6];
			for(int i = 0; i < logoChars.Length; i++)
			{
				logoChars[i] = logo.GetChild(i);
			}
			logoTorriRia = logo.Find("TORRIRIA");
			btnReset = GetChild("BtnReset").gameObject;
			btnResetBG = GetChild("BtnReset/BG").GetComponent<Image>();
			UIEventSystem.Get(btnReset).AddEventListener(EventTriggerType.PointerDown, OnBtnResetDown);
			UIEventSystem.Get(btnReset).AddEventListener(EventTriggerType.PointerUp, OnBtnResetUp);
			UIEventSystem.Get(btnReset).AddEventListener(EventTriggerType.PointerExit, OnBtnResetExit);
			btnResetIcon = GetChild("BtnReset/Icon");
			mask = GetChild("Mask").GetComponent<Image>();
			Client.Instance.StartCoroutine(MainLoop());
		}
		
		/// <summary>
		/// Looks up BtnUnlock/Text on each call rather than caching it.
		/// </summary>
		public void SetUnlockText(string text)
		{
			GetChild("BtnUnlock/Text").GetComponent<Text>().text = text;
		}
		
		private System.Collections.IEnumerator MainLoop()
		{
			while(transform != null)
			{
				// Trace of one letter: it rises at 30°/s to +6, turns and falls to -4.8
				// (shakeStage becomes 1), then rises to +3.84. It then turns toward -3.072 and is
				// reset to 0 when it crosses zero, and the next letter begins.
				if(curAngle < shakeAngle)
				{
					curAngle += Time.deltaTime * shakeAngle * 5f;
					if(curAngle >= shakeAngle)
					{
						curAngle = shakeAngle;
						shakeAngle = -shakeAngle * 0.8f;
					}
					logoChars[logoCharIndex].eulerAngles = new Vector3(0, 0, curAngle);
				}
				else if(curAngle >= shakeAngle)
				{
					curAngle += Time.deltaTime * shakeAngle * 5f;
					if(curAngle <= shakeAngle)
					{
						curAngle = shakeAngle;
						shakeAngle = -shakeAngle * 0.8f;
						shakeStage ++;
					}
					logoChars[logoCharIndex].eulerAngles = new Vector3(0, 0, curAngle);
				}
				
				if(shakeStage == 1 && shakeAngle < 0f && curAngle <= 0f)
				{
					logoChars[logoCharIndex].eulerAngles = new Vector3(0, 0, 0);
					logoCharIndex++;
					if(logoCharIndex >= logoChars.Length)
					{
						logoCharIndex = 0;
					}
					curAngle = 0f;
					shakeAngle = SHAKE_ANGLE;
					shakeStage = 0;
				}
				
					// TORRIRIA moves 30 units per second between local y 50 and 70, so one
					// up-and-down cycle takes about 1.33 s.
					if(isUp)
					{
						torriRiaY += Time.deltaTime * 30f;
						if(torriRiaY >= 10f)
						{
							torriRiaY = 10f;
							isUp = false;
						}
						logoTorriRia.localPosition = new Vector3(logoTorriRia.localPosition.x, torriRiaY + 60f, 0f);
					}
					else
					{
						torriRiaY -= Time.deltaTime * 30f;
						if(torriRiaY <= -10f)
						{
							torriRiaY = -10f;
							isUp = true;
						}
						logoTorriRia.localPosition = new Vector3(logoTorriRia.localPosition.x, torriRiaY + 60f, 0f);
					}
				// After 2 s without a press, and while the pointer is not on the start button, the
				// button grows from 0.625 to 0.725 by 2.15 s and shrinks back by 2.3 s. The timer
				// then restarts.
				if(waitTipsTime < 2f)
				{
					waitTipsTime += Time.deltaTime;
				}
				else if(!isInBtnStartArea)
				{
					if(waitTipsTime < 2.3f)
					{
						if(waitTipsTime < 2.15)
						{
							SetGameObjectScale(btnStart, 0.625f + (waitTipsTime - 2f) / 1.5f);
						}
						else
						{
							SetGameObjectScale(btnStart, 0.625f + (2.3f - waitTipsTime) / 1.5f);
						}
						waitTipsTime += Time.deltaTime;
					}
					else
					{
						waitTipsTime = 0f;
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		private void OnBtnOrigamiDown(BaseEventData evt)
		{
			PlayerPrefs.DeleteAll();
		}
		
		/// <summary>
		/// Pressing reset plays the hold sound on its own reusable player, grows the button and
		/// starts filling its ring. Releasing or leaving before the fill completes runs
		/// ExitBtnReset.
		/// </summary>
		private void OnBtnResetDown(BaseEventData evt)
		{
			isInBtnResetArea = true;
			if(resetAudioPlayer == null)
			{
				resetAudioPlayer = AudioManager.Instance.CreateAudioPlayer();
			}
			AudioManager.Instance.PlayAudio("sound_btn_reset", false, resetAudioPlayer);
			isBtnResetAnimPlaying = false;
			Client.Instance.StartCoroutine(BtnResetZoomIn());
			
			isBtnResetFillAnimPlaying = false;
			Client.Instance.StartCoroutine(FillResetBtn());
		}
		
		private void OnBtnResetUp(BaseEventData evt)
		{
			// The flag keeps Up and Exit from both running ExitBtnReset for one press. It is
			// cleared when a reset completes, so a later release does nothing.
			if(isInBtnResetArea)
			{
				isInBtnResetArea = false;
				ExitBtnReset();
			}
		}
		
		private void OnBtnResetExit(BaseEventData evt)
		{
			if(isInBtnResetArea)
			{
				isInBtnResetArea = false;
				ExitBtnReset();
			}
		}
		
		/// <summary>
		/// Fill rises by 1 per second from its current amount, so from empty a reset needs about
		/// one second of holding. Meanwhile the icon turns 360° per second.
		/// </summary>
		private System.Collections.IEnumerator FillResetBtn()
		{
			yield return new WaitForEndOfFrame();
			isBtnResetFillAnimPlaying = true;
			float curFill = btnResetBG.fillAmount;
			float curRotation = btnResetIcon.localRotation.eulerAngles.z;
			while(transform != null && isBtnResetFillAnimPlaying)
			{
				btnResetBG.fillAmount = curFill;
				
				curFill += Time.deltaTime;
				curRotation += Time.deltaTime * 360f;
				
				if(curFill >= 1f)
				{
					// Toggling the effect off and on makes it play again from its start.
					GetChild("Effect").gameObject.SetActive(false);
					GetChild("Effect").gameObject.SetActive(true);
					btnResetBG.fillAmount = 1f;
					btnResetIcon.eulerAngles = new Vector3(0, 0, 0);
					clr.ClearArchive();
					isInBtnResetArea = false;
					mask.gameObject.SetActive(true);
					// After clearing, the button grows to 1.2 times its size at 2 per second.
					// ExitBtnReset then begins the unfill and the zoom-out.
					bool isZoomIn = true;
					float curScale = btnReset.transform.localScale.x;
					float targetScale = curScale * 1.2f;
					while(isZoomIn)
					{
						curScale += Time.deltaTime * 2f;
						if(curScale >= targetScale)
						{
							SetGameObjectScale(btnReset, targetScale);
							isZoomIn = false;
						}
						else
						{
							SetGameObjectScale(btnReset, curScale);
						}
						yield return new WaitForEndOfFrame();
					}
					ExitBtnReset();
					// Three frames let UnfillResetBtn set the flag; the wait below then lasts
					// until the ring has drained.
					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
					while(isBtnResetFillAnimPlaying)
					{
						yield return new WaitForEndOfFrame();
					}
					// The icon then turns backward two full turns over 2 s, after which the mask
					// is hidden. The outer loop exits because the unfill has cleared the flag.
					rotateTime = 0f;
					while(rotateTime < 2f)
					{
						btnResetIcon.eulerAngles = new Vector3(0, 0, -rotateTime * 360f);
						rotateTime += Time.deltaTime;
						if(rotateTime >= 2f)
						{
							btnResetIcon.eulerAngles = new Vector3(0, 0, 0);
						}
						yield return new WaitForEndOfFrame();
					}
					mask.gameObject.SetActive(false);
				}
				else
				{
					btnResetBG.fillAmount = curFill;
					btnResetIcon.eulerAngles = new Vector3(0, 0, curRotation);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		/// <summary>
		/// Drains the ring at 2 per second and spins the icon back at 720° per second, twice the
		/// fill speed. Reaching zero clears the flag, which ends this coroutine.
		/// </summary>
		private System.Collections.IEnumerator UnfillResetBtn()
		{
			yield return new WaitForEndOfFrame();
			isBtnResetFillAnimPlaying = true;
			float curFill = btnResetBG.fillAmount;
			float curRotation = btnResetIcon.localRotation.eulerAngles.z;
			while(transform != null && isBtnResetFillAnimPlaying)
			{
				btnResetBG.fillAmount = curFill;
				
				curFill -= Time.deltaTime * 2f;
				curRotation -= Time.deltaTime * 720f;
				
				if(curFill <= 0f)
				{
					btnResetBG.fillAmount = 0f;
					btnResetIcon.eulerAngles = new Vector3(0, 0, 0);
					isBtnResetFillAnimPlaying = false;
				}
				else
				{
					btnResetBG.fillAmount = curFill;
					btnResetIcon.eulerAngles = new Vector3(0, 0, curRotation);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		private void ExitBtnReset()
		{
			// Stops the hold sound and plays the release sound on the same player. The zoom-out
			// stops that player again when the button reaches rest size.
			AudioManager.Instance.StopAudio(resetAudioPlayer);
			AudioManager.Instance.PlayAudio("sound_btn_reset_2", false, resetAudioPlayer);
			isBtnResetAnimPlaying = false;
			Client.Instance.StartCoroutine(BtnResetZoomOut());
			
			isBtnResetFillAnimPlaying = false;
			Client.Instance.StartCoroutine(UnfillResetBtn());
		}
		
		/// <summary>
		/// Grows the reset button by 1 per second from its current scale, up to 0.75.
		/// </summary>
		private System.Collections.IEnumerator BtnResetZoomIn()
		{
			yield return new WaitForEndOfFrame();
			isBtnResetAnimPlaying = true;
			float curScale = btnReset.transform.localScale.x;
			while(transform != null && isBtnResetAnimPlaying)
			{
				curScale += Time.deltaTime;
				if(curScale >= 0.75f)
				{
					SetGameObjectScale(btnReset, 0.75f);
					isBtnResetAnimPlaying = false;
				}
				else
				{
					SetGameObjectScale(btnReset, curScale);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		/// <summary>
		/// Shrinks the reset button by 1 per second, down to its rest scale of 0.625.
		/// </summary>
		private System.Collections.IEnumerator BtnResetZoomOut()
		{
			yield return new WaitForEndOfFrame();
			isBtnResetAnimPlaying = true;
			float curScale = btnReset.transform.localScale.x;
			while(transform != null && isBtnResetAnimPlaying)
			{
				curScale -= Time.deltaTime;
				if(curScale <= 0.625f)
				{
					SetGameObjectScale(btnReset, 0.625f);
					isBtnResetAnimPlaying = false;
					AudioManager.Instance.StopAudio(resetAudioPlayer);
				}
				else
				{
					SetGameObjectScale(btnReset, curScale);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		private void OnBtnStartDown(BaseEventData evt)
		{
			// Once a start has been released, every start input is ignored.
			if(isClickStart)
			{
				return;
			}
			AudioManager.Instance.PlaySound("sound_btn_start", 0);
			isInBtnStartArea = true;
			isBtnStartAnimPlaying = false;
			Client.Instance.StartCoroutine(BtnStartZoomIn());
		}
		
		private void OnBtnStartUp(BaseEventData evt)
		{
			// A release only counts if the press began on the button and the pointer has not left
			// it since.
			if(isClickStart || !isInBtnStartArea)
			{
				return;
			}
			isClickStart = true;
			mask.gameObject.SetActive(true);
			isBtnStartAnimPlaying = false;
			Client.Instance.StartCoroutine(BtnStartZoomOut());
			waitTipsTime = 0f;
		}
		
		private void OnBtnStartExit(BaseEventData evt)
		{
			if(isClickStart)
			{
				return;
			}
			// Leaving cancels the press: the zoom-in stops and the button snaps back to 0.625.
			isInBtnStartArea = false;
			waitTipsTime = 0f;
			isBtnStartAnimPlaying = false;
			SetGameObjectScale(btnStart, 0.625f);
		}
		
		private System.Collections.IEnumerator BtnStartZoomIn()
		{
			yield return new WaitForEndOfFrame();
			isBtnStartAnimPlaying = true;
			float curScale = btnStart.transform.localScale.x;
			while(transform != null && isBtnStartAnimPlaying)
			{
				curScale += Time.deltaTime;
				if(curScale > 0.75f)
				{
					SetGameObjectScale(btnStart, 0.75f);
					isBtnStartAnimPlaying = false;
				}
				else
				{
					SetGameObjectScale(btnStart, curScale);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		/// <summary>
		/// Asks the controller to set up the scene at once, then grows the button to 1.2 times its
		/// scale and shrinks it at 1.2 per second until it is below 0.1. Starting from 0.75, it
		/// reaches 0.9 after about 0.125 s and drops under 0.1 about 0.67 s later.
		/// </summary>
		private System.Collections.IEnumerator BtnStartZoomOut()
		{
			yield return new WaitForEndOfFrame();
			isBtnStartAnimPlaying = true;
			float curScale = btnStart.transform.localScale.x;
			float zoomInScale = curScale * 1.2f;
			bool isZoomIn = true;
			bool isInitScene = false;
			clr.InitScene();
			while(transform != null && curScale > 0f && isBtnStartAnimPlaying)
			{
				if(isZoomIn)
				{
					curScale += Time.deltaTime * 1.2f;
					if(curScale >= zoomInScale)
					{
						curScale = zoomInScale;
						isZoomIn = false;
					}
				}
				else
				{
					curScale -= Time.deltaTime * 1.2f;
				}
				SetGameObjectScale(btnStart, curScale);
				if(!isInitScene && curScale < 0.1)
				{
					isInitScene = true;
					isBtnStartAnimPlaying = false;
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		/// <summary>
		/// Sets an equal scale on all three axes.
		/// </summary>
		private void SetGameObjectScale(GameObject go, float val)
		{
			go.transform.localScale = new Vector3(val, val, val);
		}
	}
}
