/*
 * Runs the origami puzzle screen in two modes: a paged catalog of items that stay greyed out until
 * solved, and a puzzle mode that loads one puzzle prefab, scatters its pieces over a 4×4 grid and
 * lets the player drag each piece onto its slot. InitViewType, which OnLoaded runs, reads the
 * mode, item id and wheel index stored by SetViewType, so those must be set first. A coroutine
 * started on load fades the other pieces while one is held. Placing the last piece records the
 * item in SceneModel, fires "game.update_origami_data" and plays the completion effect.
 */
using Game.Manager;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using Game.Main.Model.Scene;
using Game.Main.Model;
using Game.Const;

namespace Game.Main.View.Scene
{
	/// <summary>
	/// PuzzleView
	/// </summary>
	public class PuzzleView : BaseView
	{
		//尺寸
		const float MIN_SCALE = 0.625f;
		const float MAX_SCALE = 0.8f;
		const float ALPHA_ANIM_TIME = 0.2f;

		Controller.SceneController clr;

		GameObject loadingMask;
		GameObject closeMask;
		BasicScript.Component.ButtonObject btnCloseObj;

		OrigamiData data;
		bool isComplete;

		/// <summary>
		/// 0 opens the catalog at curPage; any other value opens the puzzle for itemId directly.
		/// </summary>
		int viewType;
		int itemId;
		int curPage;
		int maxPage;
		
		Transform page;
		Transform pageConfig;
		ImageContainer[] pageItems;
		Material greyMat;

		Transform btnCatalog;

		Transform puzzleArea;

		Transform puzzlePrefab;
		Transform puzzleDemo;
		Transform puzzlesTrans;
		Transform completeTrans;
		Transform puzzleSample;
		List<Image> puzzles;

		bool isSelectPuzzle;
		float alphaAnimTime;
		Transform selectPuzzle;
		Transform targetPuzzle;
		GameObject effect;
		/// <summary>
		/// A value of 0 or more marks the view as opened from the wheel, which hides the catalog
		/// button and enables the closing hint and the drag demo.
		/// </summary>
		public int curWheelIndex;
		/// <summary>
		/// Counts the page images still loading; the loading mask hides when this reaches zero.
		/// </summary>
		int loadImgNum = 0;

		float appearTime = 0f;
		float tipsTime = 0f;

		public PuzzleView(Controller.SceneController clr) : base("prefabs/ui/scene/puzzleview", UIManager.Instance.uiLayer)
		{
			viewName = "PuzzleView";
			this.clr = clr;
		}

		protected override void OnLoaded()
		{
			loadingMask = GetChild("LoadingMask").gameObject;
			closeMask = GetChild("CloseMask").gameObject;

			Transform book = GetChild("Book");
			puzzleArea = book.Find("PuzzleArea");
			page = book.Find("Page");
			effect = book.Find("Effect").gameObject;

			GameObject btnPageLast = page.Find("BtnLast").gameObject;
			UIEventSystem.Get(btnPageLast).AddEventListener(EventTriggerType.PointerClick, OnBtnPageLastClick);

			GameObject btnPageNext = page.Find("BtnNext").gameObject;
			UIEventSystem.Get(btnPageNext).AddEventListener(EventTriggerType.PointerClick, OnBtnPageNextClick);

			Transform content = page.Find("Content");
			int childCount = content.childCount;
			pageItems = new ImageContainer[childCount];
			for(int i = 0; i< childCount; i++)
			{
				GameObject itemObj = content.GetChild(i).gameObject;
				UIEventSystem.Get(itemObj).AddEventListener(EventTriggerType.PointerClick, OnPageItemClick);
				pageItems[i] = new ImageContainer(itemObj.transform);
			}
			pageConfig = page.Find("PageConfig");
			// Each child of PageConfig is one catalog page, and its children give the item id (by
			// name), position and scale of each entry.
			maxPage = pageConfig.childCount;

			btnCatalog = book.Find("BtnCatalog");
			UIEventSystem.Get(btnCatalog.gameObject).AddEventListener(EventTriggerType.PointerClick, OnBtnCatalogClick);

			GameObject goBtnClose = GetChild("BtnClose").gameObject;
            btnCloseObj = goBtnClose.AddComponent<BasicScript.Component.ButtonObject>();
			btnCloseObj.InitParams(MAX_SCALE, MIN_SCALE);
            UIEventSystem.Get(goBtnClose).AddEventListener(EventTriggerType.PointerDown, OnBtnCloseDown);
            UIEventSystem.Get(goBtnClose).AddEventListener(EventTriggerType.PointerExit, OnBtnCloseExit);
            UIEventSystem.Get(goBtnClose).AddEventListener(EventTriggerType.PointerUp, OnBtnCloseUp);
            UIEventSystem.Get(goBtnClose).AddEventListener(EventTriggerType.PointerClick, OnBtnCloseClick);

			InitViewType();

			Client.Instance.StartCoroutine(MainUpdate());
		}

		IEnumerator MainUpdate()
		{
			// Loops until the view's transform is gone. While a piece is held, alphaAnimTime grows
			// to just past ALPHA_ANIM_TIME and fades the other pieces from opaque toward clear; at
			// 0.1 s their alpha is 0.5.
			while(this.transform != null)
			{
				if(isSelectPuzzle)
				{
					if(alphaAnimTime <= ALPHA_ANIM_TIME)
					{
						alphaAnimTime += Time.deltaTime;
						SetPuzzlesAlpha(alphaAnimTime, ALPHA_ANIM_TIME);
					}
				}
				
				yield return new WaitForEndOfFrame();
			}
		}

		public void InitViewType()
		{
			if(this.viewType == 0)
			{
				ChangePage(curPage);
			}else
			{
				OpenOrigamiPage(itemId);
			}

			ChangeViewType(viewType);
		}

		void ChangeViewType(int val)
		{
			if(puzzlePrefab != null)
			{
				GameObject.Destroy(puzzlePrefab.gameObject);
				puzzlePrefab = null;
			}
				
			if(val == 1)
			{
				page.gameObject.SetActive(false);
				// Puzzles opened from the wheel hide the catalog button, so the player cannot
				// browse away from that puzzle.
				if(curWheelIndex >= 0)
				{
					btnCatalog.gameObject.SetActive(false);
				}else
				{
					btnCatalog.gameObject.SetActive(true);
				}
			}else
			{
				page.gameObject.SetActive(true);
				effect.SetActive(false);

				btnCatalog.gameObject.SetActive(false);
			}
		}

		void ChangePage(int val)
		{
			loadingMask.SetActive(true);

			// Values above maxPage clamp to the last page, and negative values clamp to the first.
			if(val > maxPage)
			{
				val = maxPage - 1;
			}else if(val < 0)
			{
				val = 0;
			}

            Transform curPageConfig = pageConfig.GetChild(val);

			// Every configured entry reports back through OnImageLoadComplete, which counts this
			// down.
			loadImgNum = curPageConfig.childCount;

            for(int i=0;i< pageItems.Length;i++)
			{
				if(i < curPageConfig.childCount)
				{
					Transform origamiItemTrans = curPageConfig.GetChild(i);

					pageItems[i].transform.position = origamiItemTrans.position;
					pageItems[i].transform.localScale = origamiItemTrans.localScale;

					pageItems[i].completeAction = OnImageLoadComplete;
					pageItems[i].SetImage(PathConst.UI + "origamiview/" + origamiItemTrans.name, origamiItemTrans.name, string.Empty, LayerConst.UI);

					// Unsolved items get "_unfinished" added to their name, which OnPageItemClick
					// cannot parse as an id, so they ignore clicks. The grey material is created
					// once and reused.
					if(SceneModel.Instance.origamiData.Contains(int.Parse(origamiItemTrans.name)))
					{
						pageItems[i].transform.name = origamiItemTrans.name;
						pageItems[i].SetMaterial(null);
					}else
					{
						pageItems[i].transform.name = origamiItemTrans.name + "_unfinished";
						if(greyMat == null)
						{
							greyMat = new Material(Shader.Find("Custom/UIGrey"));
						}
						pageItems[i].SetMaterial(greyMat);
					}

					pageItems[i].transform.gameObject.SetActive(true);
				}else
				{
					pageItems[i].transform.gameObject.SetActive(false);
				}
			}
		}

		private void OnImageLoadComplete()
		{
			loadImgNum--;
			if(loadImgNum <= 0)
			{
				loadingMask.SetActive(false);
			}
		}

		void OnPageItemClick(BaseEventData evt)
		{
			PointerEventData pevt = (PointerEventData)evt;
			int id = 0;
			if(int.TryParse(pevt.pointerEnter.name, out id))
			{
				OpenOrigamiPage(id);
			}
		}

		void OpenOrigamiPage(int id)
		{
			OrigamiData data = SceneModel.Instance.GetOrigamiDataByItemId(id);
			if(data !=null)
			{
				LoadPuzzle(data);
				ChangeViewType(1);
			}else
			{
				// An unconfigured id logs an error and falls back to the catalog at the current
				// page.
				Trace.LogError("物件ID为" + id + "的拼图未配置！");
				viewType = 0;
				ChangeViewType(0);
				ChangePage(curPage);
			}
		}

		public void LoadPuzzle(OrigamiData data)
		{
			clr.ShowInterstitial();

			isComplete = false;

			loadingMask.SetActive(true);
			Core.Loader.ResourceLoader loader = new Core.Loader.ResourceLoader(PathConst.PUZZLE + data.id, data.id + ".prefab", false);
			loader.Bind(Event.LoadEvent.LOAD_COMPLETE, OnPuzzleLoadComplete);
			// The data travels with the loader so the completion callback knows which puzzle it
			// received.
			loader.parameters = data;
			loader.Load();
		}

		private void OnPuzzleLoadComplete(BaseEvent evt)
		{
			Core.Loader.ResourceLoader loader = evt.sender as Core.Loader.ResourceLoader;
			puzzlePrefab = GameObject.Instantiate(loader.resource as GameObject).transform;
			puzzlePrefab.SetParent(puzzleArea);
			puzzlePrefab.localPosition = Vector3.zero;
			puzzlePrefab.localScale = new Vector3(1, 1, 1);

			puzzleSample = puzzlePrefab.Find("Sample");

			puzzleDemo = puzzlePrefab.Find("Demo");
			// Demo stays hidden: it is the template cloned into the movable pieces, and its
			// children mark each piece's target slot.
			puzzleDemo.gameObject.SetActive(false);

			// Stored in the field that the placement handler and the close button read later.
			data = loader.parameters as OrigamiData;
			InitPuzzle(data.id);

			loader.Destroy();

			loadingMask.SetActive(false);
		}

		private void InitPuzzle(int id)
		{
			// A pool of 16 grid cells is drawn without repetition, so no two pieces start in the
			// same cell; Demo must therefore have no more than 16 children.
			List<int> ids = new List<int>();
			for(int i = 0;i < 16;i++)
			{
				ids.Add(i);
			}

			// Pieces left from a previous puzzle, both placed and loose, are destroyed before the
			// new containers are built.
			if(completeTrans != null)
			{
				GameObject.Destroy(completeTrans.gameObject);
				completeTrans = null;
			}

			completeTrans = new GameObject("Complete").transform;
			completeTrans.SetParent(puzzleDemo.parent);
			
			if(puzzlesTrans != null)
			{
				GameObject.Destroy(puzzlesTrans.gameObject);
				puzzlesTrans = null;
			}
			
			// Puzzles is a clone of Demo, so child i of each is the same piece, which pairs every
			// piece with its target.
			puzzlesTrans = GameObject.Instantiate(puzzleDemo.gameObject).transform;
			puzzlesTrans.SetParent(puzzleDemo.parent);
			puzzlesTrans.name = "Puzzles";
			puzzlesTrans.localScale = puzzleDemo.localScale;
			puzzlesTrans.localPosition = puzzleDemo.localPosition;
			
			puzzlesTrans.gameObject.SetActive(true);


			int count = puzzlesTrans.childCount;
			puzzles = new List<Image>();
			for(int i = 0; i < count;i++)
			{
				Transform puzzle = puzzlesTrans.GetChild(i);
				Transform targetPuzzleTrans = puzzleDemo.GetChild(i);
				puzzle.position = puzzleArea.position;

				int index = Random.Range(0, ids.Count);
				int value = ids[index];
				ids.RemoveAt(index);

				// Example: cell 9 gives column 2 and row 1, so the piece lands between 1.25 and
				// 3.125 across and between -2.025 and -0.55 up, relative to the puzzle area.
				int posXIndex = value / 4;
				int posYIndex = value % 4;

				Image image = puzzle.GetComponent<Image>();
				image.color = new Color(1f,1f,1f,1f);

				// Pieces fly out from the area centre over 1 s and become draggable only when the
				// tween ends.
				puzzle.DOMove(new Vector3(puzzleArea.position.x + GetPositionX(posXIndex), puzzleArea.position.y + GetPositionY(posYIndex), 0), 1f).onComplete = ()=>{
					puzzle.gameObject.AddComponent<BasicScript.Component.DragObject>();
				};

				UIEventSystem.Get(puzzle.gameObject).AddEventListener(EventTriggerType.PointerDown, (BaseEventData evt)=>{
					// Only one piece can be held at a time; pressing another piece while one is
					// held is ignored.
					if(!isSelectPuzzle)
					{
						isSelectPuzzle = true;
						selectPuzzle = puzzle;
						targetPuzzle = targetPuzzleTrans;

						alphaAnimTime = 0;
					}
				});

				UIEventSystem.Get(puzzle.gameObject).AddEventListener(EventTriggerType.Drag, (BaseEventData evt)=>{
					if(selectPuzzle == puzzle &&  targetPuzzle != null)
					{
						// Within 0.18 units of its slot, the piece loses its drag component and
						// snaps into place; clearing targetPuzzle marks it as placed.
						if(Vector3.Distance(selectPuzzle.position, targetPuzzle.position) < 0.18f)
						{
							GameObject.Destroy(selectPuzzle.GetComponent<BasicScript.Component.DragObject>());
							selectPuzzle.DOMove(targetPuzzle.position, 0.1f);
							
							targetPuzzle = null;
						}
					}
				});

				UIEventSystem.Get(puzzle.gameObject).AddEventListener(EventTriggerType.PointerUp, (BaseEventData evt)=>{
					if(isSelectPuzzle)
					{
						if(selectPuzzle == puzzle)
						{

							// A placed piece loses its handlers and moves under Complete. This
							// takes it out of the Puzzles container and out of the list that
							// SetPuzzlesAlpha fades.
							if(targetPuzzle == null)
							{
								UIEventSystem.ClearEvents(puzzle.gameObject);
								puzzle.SetParent(completeTrans);

								puzzles.Remove(image);
								AudioManager.Instance.PlaySound("sound_bone_put_back");
							}

							// The puzzle is solved once every piece has left the Puzzles
							// container.
							if(puzzlesTrans.childCount <= 0)
							{
								SceneModel.Instance.AddOrigamiData(data.itemId);

								GlobalEventSystem.Fire(new BaseEvent("game.update_origami_data"));

								Client.Instance.StartCoroutine(PlayCompleteAnim());
							}							

							isSelectPuzzle = false;
							selectPuzzle = null;
							targetPuzzle = null;	
							// Passing 0 sets every remaining piece back to full opacity.
							SetPuzzlesAlpha(0, ALPHA_ANIM_TIME);						
						}
					}
				});

				puzzles.Add(image);
			}
		}

		/// <summary>
		/// 播放拼图完成动画
		/// </summary>
		private IEnumerator PlayCompleteAnim()
		{
			// 播放拼图星星动画
			effect.SetActive(false);
			effect.SetActive(true);
			AudioManager.Instance.PlaySound("sound_blink");

			// 如果是从轮盘进来播放完成动画，倒计时2秒后播放提示关闭动画
			if(curWheelIndex >= 0)
			{
				// isComplete lets the close button trigger the wheel's drag demo.
				isComplete = true;
				closeMask.SetActive(true);
				yield return new WaitForSeconds(2f);

				Client.Instance.StartCoroutine(PlayCloseTipsAnim());
			}
		}
		
		/// <summary>
		/// 渐变+平移显示关闭按钮提示信息
		/// </summary>
		private IEnumerator PlayCloseTipsAnim()
		{
			Transform closeFinger = closeMask.transform.Find("Finger");
			Image closeFingerImg = closeFinger.GetComponent<Image>();

			while(this.transform != null)
			{
				// The finger fades in over 0.6 s, then moves 14 units up over 0.7 s and back down
				// over the next 0.7 s, repeating.
				if(appearTime <= 0.6f)
				{
					appearTime += Time.deltaTime;
					closeFingerImg.color = new Color(1, 1, 1, appearTime/0.6f);
				}else
				{
					tipsTime += Time.deltaTime;
					if(tipsTime < 0.7)
					{
						closeFinger.localPosition += new Vector3(0, Time.deltaTime * 20);
					}else if(tipsTime < 1.4)
					{
						closeFinger.localPosition -= new Vector3(0, Time.deltaTime * 20);
					}else
					{
						tipsTime = 0;
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		void OnBtnPageLastClick(BaseEventData evt)
		{
			AudioManager.Instance.PlaySound("sound_btn_start");
			curPage--;
			// Paging wraps around: going back from the first page shows the last, and going
			// forward from the last shows the first.
			if(curPage<0)
			{
				curPage = maxPage - 1;
			}
			ChangePage(curPage);
		}

		void OnBtnPageNextClick(BaseEventData evt)
		{
			AudioManager.Instance.PlaySound("sound_btn_start");
			curPage++;
			if(curPage >= maxPage)
			{
				curPage = 0;
			}
			ChangePage(curPage);
		}

		private void SetPuzzlesAlpha(float val, float maxVal)
		{
			if(puzzles != null)
			{
				for(int i = 0;i < puzzles.Count;i++)
				{
					if(puzzles[i].transform != selectPuzzle)
					{
						puzzles[i].color = new Color(1, 1, 1, 1 - val/maxVal);
					}
				}
			}
		}

        void OnBtnCloseDown(BaseEventData evt)
        {
			btnCloseObj.ZoomIn();
			AudioManager.Instance.PlaySound("sound_btn_start");
        }

        void OnBtnCloseExit(BaseEventData evt)
        {
			btnCloseObj.ZoomOut();
        }

        void OnBtnCloseUp(BaseEventData evt)
        {
			btnCloseObj.ZoomOut();
        }

		void OnBtnCloseClick(BaseEventData evt)
		{
			clr.OCPuzzleView(false);

			// The drag demo plays only if the view came from the wheel, a puzzle was loaded and
			// that puzzle was solved.
			if(curWheelIndex >= 0 && data != null && isComplete)
			{
				clr.PlayDragDemoAnim(curWheelIndex);
			}
		}

		private float GetPositionX(int index)
		{
			// Columns are 1.875 units wide and shifted by -2.5: index 0 spans -2.5 to -0.625, and
			// index 3 spans 3.125 to 5.0.
			float posMin = index * 1.875f;
			float posMax = (index + 1) * 1.875f;
			return Random.Range(posMin, posMax) - 2.5f;
		}

		private float GetPositionY(int index)
		{
			// Rows are 1.475 units tall and shifted by -3.5: index 0 spans -3.5 to -2.025, and
			// index 3 spans 0.925 to 2.4.
			float posMin = index * 1.475f;
			float posMax = (index + 1) * 1.475f;
			return Random.Range(posMin, posMax) - 3.5f;
		}

		void OnBtnCatalogClick(BaseEventData evt)
		{
			AudioManager.Instance.PlaySound("sound_btn_start");
			// Switches back to the catalog layout without reloading the page, and the loaded
			// puzzle is destroyed.
			ChangeViewType(0);
		}

		public void SetViewType(int viewType, int itemId, int wheelIndex)
		{
			this.viewType = viewType;
			this.itemId = itemId;
			this.curWheelIndex = wheelIndex;
		}
	}
}
