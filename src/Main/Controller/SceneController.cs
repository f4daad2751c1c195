/*
 * Runs the app's screen flow and the live game scene. The constructor opens the splash, each
 * loading view's "game.loading_view_appear" event opens the next screen, and InitScene builds the
 * scene; SceneInitComplete then sets isGameStart, and until then Update and LateUpdate return at
 * once. Update turns touches, or the left mouse button as finger 0, into press, move and release
 * calls that each work on one MouseEventData slot per finger. Those calls only set targets, speeds
 * and flags, and LateUpdate turns them into wheel rotation and camera x each frame. The
 * clr*TouchId fields record which finger owns the camera drag, wheel spin and origami area, and
 * mouseCheckModel switches input between scene handling and the origami area.
 */
using Game.Main.View.Scene;
using Game.Main.Model.Scene;
using Game.Main.Event;
using UnityEngine;
using Game.Core;
using Game.Const;
using Game.Component.Item;
using Game.Manager;
using BasicScript;
using System.Collections.Generic;
using UnityEngine.EventSystems;


namespace Game.Main.Controller
{
    /// <summary>
    /// Owns the views and the scene for the session and routes input and GlobalEventSystem events
    /// to them; views are created when first needed and set to null when destroyed, so a null view
    /// field means that view is not open.
    /// </summary>
    public class SceneController : BaseController
    {
        /// <summary>
        /// SceneModel singleton; ClearArchive empties its itemArchiveData before clearing the saved
        /// archive.
        /// </summary>
        public SceneModel model;
        /// <summary>
        /// Null outside a running game: it is set in OnInitSceneLoadingViewOpen and cleared in
        /// OnBackToMainViewLoadingViewOpen, which is why most handlers check it first.
        /// </summary>
        private Scene scene;
        /// <summary>
        /// Found in the constructor by the GameObject name "Light"; ChangeLight writes its
        /// intensity.
        /// </summary>
        private Light light;

        /// <summary>
        /// Each view below goes through the same cycle: created on open if null, then Destroy and
        /// set to null on close, so a reopen builds a fresh instance.
        /// </summary>
        private SplashView splashView;
        private GameView gameView;
        private MainView mainView;
        private LoadingView loadingView;
        private PuzzleView puzzleView;
        private PurchaseView purchaseView;
        private ValidationView validationView;

        /// <summary>
        /// 鼠标检测类型
        /// </summary>
        private Const.GameConst.MouseCheckType mouseCheckModel;

        /// <summary>
        /// 摄像机管理器
        /// </summary>
        private CameraManager cameraManager;

        /// <summary>
        /// Used for the pointer-over-UI test on a scene press and for the UI raycast that finds the
        /// origami area.
        /// </summary>
        private UIManager uiManager;

        private List<BaseItem> sbItems = new List<BaseItem>();
        /// <summary>
        /// Set by ChangeWheelBtnState: false for state 0 and true for any other state. While true,
        /// a scene press that misses the wheel only collapses the wheel buttons.
        /// </summary>
        private bool isShowWheel = false;
        /// <summary>
        /// Gates Update, LateUpdate and SaveMapArchive; set true in SceneInitComplete and false at
        /// the start of BackToMainView.
        /// </summary>
        private bool isGameStart = false;
        /// <summary>
        /// True once an interstitial load has been requested, so LoadInterstitial, called every
        /// LateUpdate, asks only once until ShowInterstitial shows an ad and clears it.
        /// </summary>
        private bool isLoadAdmob = false;
        /// <summary>
        /// Scratch value reused for each touch read from Input in Update and ReleaseAllTouch.
        /// </summary>
        private Touch touch;

        //记录鼠标和摄像机的运动信息
        private MouseEventData[] mouseEvtData = new MouseEventData[5] { new MouseEventData(), new MouseEventData(), new MouseEventData(), new MouseEventData(), new MouseEventData() };
        /// <summary>
        /// Points at the slot of the finger currently being handled; each handler sets it from
        /// mouseEvtData before use.
        /// </summary>
        private MouseEventData mouseEventData;
        /// <summary>
        /// Shared raycast result; the scene-item branch of TouchButtonDown relies on it still
        /// holding the missed wheel raycast when no item is hit.
        /// </summary>
        private RaycastHit2D hit;
        //摄像机位置保存
        private float targetCameraX = float.MaxValue;
        //摄像机是否可以移动
        private bool isCameraMove = false;
        //摄像机是否有惯性移动
        private bool isCameraInertiaMove = false;
        /// <summary>
        /// Edge scrolling while an item is dragged: the camera moves at a fixed cameraMoveV until
        /// the finger leaves the edge band or lifts.
        /// </summary>
        private bool isCameraUniformMove = false;
        //相机移动速度
        private float cameraMoveV = 0f;
        //摄像机左右两侧移动区域最大最小值
        private float moveMinXArea = 0f;
        private float moveMaxXArea = 0f;

        /// <summary>
        /// -1 means free; otherwise the finger id that owns the camera drag, the origami area or
        /// the wheel spin. A press only claims one when it is free or already held by the same
        /// finger.
        /// </summary>
        private int clrCameraTouchId = -1;
        private int clrOrigamiTouchId = -1;
        private int clrWheelTouchId = -1;

        /// <summary>
        /// Copied from SaveManager when the scene is built; while false, LateUpdate shakes the
        /// wheel tree every 4 seconds, and any nonzero ChangeWheelBtnState sets it and saves it.
        /// </summary>
        private bool isOpenOrigami = false;
        /// <summary>
        /// Seconds since the last hint shake; reset to 0 after each shake.
        /// </summary>
        private float waitOpenOrigamiTime = 0;

        //轮子是否能进行旋转操作
        private bool dontMoveWl = false;
        /// <summary>
        /// isWlMove turns wheel motion on in LateUpdate; isWlInertiaMove picks coasting with decay
        /// over easing toward targetWlRotation.
        /// </summary>
        private bool isWlMove = false;
        private bool isWlInertiaMove = false;
        /// <summary>
        /// Rotation, in degrees, that the wheel eases toward; TouchButton keeps it in 0..360 after
        /// each sample.
        /// </summary>
        private float targetWlRotation;
        //路书移动临时变量区
        //上一个角度
        private float lastAngle;
        private float tempAngle;
        //轮子移动的速度
        private float wlMoveV = 0f;
        private float tempDif;
        /// <summary>
        /// When false Update ignores all input and no interstitial is shown on a drop; IsCanTouch
        /// also releases held fingers.
        /// </summary>
        private bool canTouch = true;

        private WheelItem tempWheelItem;

        /// <summary>
        /// Order matters: the camera position handler is bound before the splash opens, and the
        /// edge bands use the screen width at this moment.
        /// </summary>
        public SceneController()
        {
            model = Singleton<SceneModel>.Instance;
            cameraManager = Singleton<CameraManager>.Instance;
            // Every camera x change goes to OnCameraPosChange, which moves map layers, sun and
            // moon and the wheel with the camera.
            cameraManager.Bind("game.camera_pos_change", new EventObjectHandler(OnCameraPosChange));
            uiManager = Singleton<UIManager>.Instance;
            moveMinXArea = Screen.width * 0.2f;
            moveMaxXArea = Screen.width * 0.8f;
            // GameObject.Find returns null when no object has this name, and GetComponent on that
            // null reference throws.
            light = GameObject.Find("Light").GetComponent<Light>();

            splashView = new SplashView(this);
            splashView.Open();
        }

        /// <summary>
        /// 初始splashView关闭
        /// </summary>
        public void OnSplashViewClose()
        {
            // The loading view is reused if it already exists; IsAppear(true) is only set on a new
            // instance.
            if (loadingView == null)
            {
                loadingView = new LoadingView(this);
                loadingView.IsAppear(true);
            }
            // Both handlers are bound before Open and each unbinds itself on its first call, so
            // they run once per OnSplashViewClose.
            loadingView.Bind(ViewEvent.VIEW_OPEN, OnLoadingViewOpen);
            loadingView.Bind("game.loading_view_appear", OnLoadingViewAppear);
            loadingView.Open();
        }
        /// <summary>
        /// The splash is destroyed only after the loading view reports VIEW_OPEN, not when the
        /// splash closes.
        /// </summary>
        private void OnLoadingViewOpen(BaseEvent evt)
        {
            loadingView.UnBind(ViewEvent.VIEW_OPEN, OnLoadingViewOpen);
            if (splashView != null)
            {
                splashView.Destroy();
                splashView = null;
            }
        }

        /// <summary>
        /// Second step of the start flow: builds and opens the main view and starts its music; the
        /// main view's VIEW_OPEN then closes the loading view.
        /// </summary>
        private void OnLoadingViewAppear(BaseEvent evt)
        {
            loadingView.UnBind("game.loading_view_appear", OnLoadingViewAppear);
            if (mainView == null)
            {
                mainView = new MainView(this);
            }
            mainView.Bind(ViewEvent.VIEW_OPEN, OnMainViewOpen);
            mainView.Open();
            Singleton<AudioManager>.Instance.PlayMusic("music_main_view");
        }

        private void OnMainViewOpen(BaseEvent evt)
        {
            // Only closes it; LoadingViewClosed does the Destroy and clears the field.
            loadingView.CloseView();
        }

        /// <summary>
        /// Always starts from a new loading view, destroying any earlier one, and waits for its
        /// appear event before the scene is built.
        /// </summary>
        public void InitScene()
        {
            if (loadingView != null)
            {
                loadingView.Destroy();
                loadingView = null;
            }
            loadingView = new LoadingView(this);
            loadingView.IsAppear(true);
            loadingView.Bind("game.loading_view_appear", OnInitSceneLoadingViewOpen);
            loadingView.Open();
        }

        /// <summary>
        /// The scene is built only after the loading view has appeared: audio is cleared, the main
        /// view destroyed, the Scene singleton wired to this controller, map 1 loaded and the game
        /// view opened. isGameStart stays false until SceneInitComplete, so Update and LateUpdate
        /// idle meanwhile.
        /// </summary>
        private void OnInitSceneLoadingViewOpen(BaseEvent evt)
        {
            loadingView.UnBind("game.loading_view_appear", OnInitSceneLoadingViewOpen);
            Singleton<AudioManager>.Instance.Clear();
            OCMainView(false);
            //创建场景
            scene = Singleton<Scene>.Instance;
            scene.SetController(this);
            scene.InitMap(1);

            OCGameView(true);
            isOpenOrigami = Singleton<SaveManager>.Instance.isOpenOrigami;
        }

        /// <summary>
        /// 场景初始化完成
        /// </summary>
        public void SceneInitComplete()
        {
            // Ends the loading phase and starts the per-frame loops; on Android a banner ad is
            // also shown at the top center.
            if (loadingView != null)
            {
                loadingView.CloseView();
            }
            isGameStart = true;
            if (ClientConfig.PLATFORM == PlatformType.Android)
            {
                admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.TOP_CENTER, 0, "defaultBanner");
            }
        }

        /// <summary>
        /// Destroys the loading view and clears the field so the next flow creates a fresh one.
        /// </summary>
        public void LoadingViewClosed()
        {
            if (loadingView != null)
            {
                loadingView.Destroy();
                loadingView = null;
            }
        }

        /// <summary>
        /// Each event name maps to one handler below; each handler casts evt.Parameters to its own
        /// layout, so a sender with another layout makes the cast throw.
        /// </summary>
        protected override void BindGlobalEvents()
        {
            GlobalEventSystem.Bind("game.remove_item", OnRemoveItem);
            GlobalEventSystem.Bind("game.create_item", OnCreateItem);
            GlobalEventSystem.Bind("game.change_item", OnChangeItem);
            GlobalEventSystem.Bind("game.hide_show_item", OnHideOrShowItem);
            GlobalEventSystem.Bind("game.change_item_rotation", OnChangeItemRotation);
            GlobalEventSystem.Bind("game.change_item_scale", OnChangeItemScale);
            GlobalEventSystem.Bind("game.change_item_color", OnChangeItemColor);
            GlobalEventSystem.Bind("game.shake_item", OnShakeItem);
            GlobalEventSystem.Bind("game.change_light", OnChangeLight);
            GlobalEventSystem.Bind("game.fire_item", OnFireItem);
            GlobalEventSystem.Bind("game.show_rain", OnShowRain);
            GlobalEventSystem.Bind("game.update_origami_data", OnUpdateOrigamiData);
            GlobalEventSystem.Bind("game.trigger_item_evt", OnTriggerItemEvt);
            GlobalEventSystem.Bind("game.purchasing_result", OnPurchasingResult);
            GlobalEventSystem.Bind("game.validation", OnValidation);
        }

        /// <summary>
        /// Each frame, after Update: request an interstitial, run the origami hint timer, update
        /// the scene, then apply wheel and camera motion from the state left by the touch handlers.
        /// </summary>
        public void LateUpdate()
        {
            if (scene == null || !isGameStart) return;
            LoadInterstitial();
            if (!isOpenOrigami)
            {
                // With no origami opened yet, the wheel tree is shaken each time more than 4
                // seconds have built up, about every 240 frames at 60 fps.
                waitOpenOrigamiTime += Time.deltaTime;
                if (waitOpenOrigamiTime > 4f)
                {
                    if (scene != null)
                    {
                        scene.ShakeWheelTree();
                    }
                    waitOpenOrigamiTime = 0;
                }
            }

            scene.LateUpdate();

            //路书运动
            if (!dontMoveWl && isWlMove)
            {
                if (isWlInertiaMove)
                {
                    //轮子固定且没有惯性可旋转时停止旋转
                    //计算下一帧的轮子的V
                    wlMoveV = wlMoveV - (wlMoveV * Time.deltaTime * 2);
                    scene.GetWheel().SetWheelRotation(scene.GetWheel().GetWheelRotation() + wlMoveV * Time.deltaTime, true);
                    if (Mathf.Abs(wlMoveV) < 15)
                    {
                        if (Mathf.Abs(wlMoveV) < 5)
                        {
                            isWlMove = false;
                        }
                        // (2 * wlMoveV) > 0 is just the sign: a positive speed loses 1 and a
                        // negative one gains 1, e.g. 12 becomes 11 and -12 becomes -11.
                        wlMoveV -= (2 * wlMoveV) > 0 ? 1 : -1;
                    }
                }
                else
                {
                    // Takes the short way round: if the wheel is more than 180 degrees from the
                    // target, the target moves by 360. Example: wheel 350, target 10, difference
                    // 340, so the target becomes 370 and the wheel turns forward by 20 instead of
                    // back by 340.
                    tempDif = scene.GetWheel().GetWheelRotation() - targetWlRotation;
                    if (tempDif > 180)
                    {
                        targetWlRotation += 360;
                    }
                    else if (tempDif < -180)
                    {
                        targetWlRotation -= 360;
                    } 
                    if (scene.GetWheel().GetWheelRotation() > targetWlRotation)
                    {
                        // Speed is the gap divided by 0.07, so each frame covers dt / 0.07 of the
                        // remaining gap; a 20 degree gap gives about 285.7 per second, about 5.7
                        // degrees at dt 0.02. This branch never clears isWlMove, so easing runs on
                        // with a shrinking speed.
                        wlMoveV = -Mathf.Abs(scene.GetWheel().GetWheelRotation() - targetWlRotation) / 0.07f;
                    }
                    else if (scene.GetWheel().GetWheelRotation() < targetWlRotation)
                    {
                        wlMoveV = Mathf.Abs(scene.GetWheel().GetWheelRotation() - targetWlRotation) / 0.07f;
                    }
                    else
                    {
                        wlMoveV = 0;
                    }
                    scene.GetWheel().SetWheelRotation(scene.GetWheel().GetWheelRotation() + wlMoveV * Time.deltaTime, true);
                }
            }

            //摄像机运动
            if (isCameraMove)
            {
                if (isCameraUniformMove)
                {
                    // Edge scrolling keeps a constant speed; it ends only when TouchButton or
                    // TouchButtonUp clears the flags.
                    cameraManager.SetPositionX(cameraManager.GetCameraPosition().x + cameraMoveV * Time.deltaTime);
                }
                else if (isCameraInertiaMove)
                {
                    //摄像机固定且没有惯性可移动时停止移动
                    //计算下一帧的速度
                    cameraMoveV = cameraMoveV - (cameraMoveV * Time.deltaTime * 2);
                    cameraManager.SetPositionX(cameraManager.GetCameraPosition().x + cameraMoveV * Time.deltaTime);
                    if (Mathf.Abs(cameraMoveV) < 15)
                    {
                        if (Mathf.Abs(cameraMoveV) < 5)
                        {
                            isCameraMove = false;
                        }
                        cameraMoveV -= (2 * cameraMoveV) > 0 ? 1 : -1;
                    }
                }
                else
                {
                    if (cameraManager.GetCameraPosition().x > targetCameraX)
                    {
                        // Speed is the gap divided by 0.03, so each frame covers dt / 0.03 of the
                        // gap. Example: camera at 2, target 3, speed 33.3; at dt 0.016 it moves
                        // 0.53.
                        cameraMoveV = -Mathf.Abs(cameraManager.GetCameraPosition().x - targetCameraX) / 0.03f;
                    }
                    else if (cameraManager.GetCameraPosition().x < targetCameraX)
                    {
                        cameraMoveV = Mathf.Abs(cameraManager.GetCameraPosition().x - targetCameraX) / 0.03f;
                    }
                    else
                    {
                        cameraMoveV = 0;
                    }
                    cameraManager.SetPositionX(cameraManager.GetCameraPosition().x + cameraMoveV * Time.deltaTime);
                    if (cameraMoveV > 0)
                    {
                        if (cameraMoveV <= 0f)
                        {
                            isCameraMove = false;
                        }
                        else if (cameraManager.GetCameraPosition().x > targetCameraX)
                        {
                            // A frame long enough to pass the target, dt above 0.03, is snapped
                            // back onto it and the movement stops.
                            cameraManager.SetPositionX(targetCameraX);
                            isCameraMove = false;
                        }
                    }
                    else if (cameraMoveV < 0)
                    {
                        if (cameraMoveV >= 0f)
                        {
                            isCameraMove = false;
                        }
                        else if (cameraManager.GetCameraPosition().x < targetCameraX)
                        {
                            cameraManager.SetPositionX(targetCameraX);
                            isCameraMove = false;
                        }
                    }
                    // Also stops once the camera sits exactly on the target or no speed is left.
                    if (cameraMoveV == 0 || cameraManager.GetCameraPosition().x == targetCameraX)
                    {
                        isCameraMove = false;
                    }
                }
            }
        }

        public void Update()
        {
            // Scene update runs before input, and input is ignored entirely while canTouch is
            // false.
            if (scene == null || !isGameStart) return;
            scene.Update();
            if (canTouch)
            {
                // The mouse becomes finger 0 through SimulateTouch; GetMouseButton is also true on
                // the press frame, so the else-if order sends only the down on that frame.
                if (ClientConfig.PLATFORM == PlatformType.Desktop)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        SimulateTouch(0, Input.mousePosition);
                    }
                    else if (Input.GetMouseButton(0))
                    {
                        SimulateTouch(1, Input.mousePosition);
                    }
                    else if(Input.GetMouseButtonUp(0))
                    {
                        SimulateTouch(2, Input.mousePosition);
                    }
                }
                else
                {
                    // Only counts of 1 to 11 are handled, and only fingers that have a slot in
                    // mouseEvtData. Canceled touches are not routed, so a canceled finger keeps
                    // its claims until that slot sees an Ended.
                    if (Input.touchCount > 0 && Input.touchCount < 12)
                    {
                        for (int i = 0; i < Input.touchCount; i++)
                        {
                            touch = Input.GetTouch(i);
                            if (touch.fingerId >= mouseEvtData.Length)
                            {
                                continue;
                            }
                            // Each phase goes to one handler, and the handlers share state only
                            // through the finger's slot and the clr*TouchId claims.
                            if (touch.phase == TouchPhase.Began)
                            {
                                TouchButtonDown(touch);
                            }
                            else if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
                            {
                                TouchButton(touch);
                            }
                            else if (touch.phase == TouchPhase.Ended)
                            {
                                TouchButtonUp(touch);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 模拟触屏
        /// </summary>
        /// <param name="type">0按下 1移动 2松开</param>
        /// <param name="position">屏幕坐标</param>
        public void SimulateTouch(int type, Vector2 position)
        {
            // Other type values are ignored; the Touch built for each type carries fingerId 0.
            if (type == 0)
            {
                TouchButtonDown(NewTouch(TouchPhase.Began, position));
            }
            else if (type == 1)
            {
                TouchButton(NewTouch(TouchPhase.Moved, position));
            }
            else if (type == 2)
            {
                TouchButtonUp(NewTouch(TouchPhase.Ended, position));
            }
        }

        /// <summary>
        /// 设置轮子是否可以旋转
        /// </summary>
        public void IsDontMoveWheel(bool val)
        {
            dontMoveWl = val;
            isWlMove = false;
        }

        /// <summary>
        /// The Touch struct's fields are set directly, so simulated presses share slot 0 and the
        /// claims of a real finger 0.
        /// </summary>
        private Touch NewTouch(TouchPhase phase, Vector3 pos)
        {
            return new Touch
            {
                fingerId = 0,
                phase = phase,
                position = pos,
            };
        }
        #region 点击按钮开始运动
        private void TouchButtonDown(Touch touch)
        {
            // The slot is picked before the mode check, so the origami branch also writes
            // downMousePos into this finger's slot.
            mouseEventData = mouseEvtData[touch.fingerId];
            if (mouseCheckModel == Const.GameConst.MouseCheckType.Scene)
            {
                // Stored on the slot so later moves and the release of this finger return early
                // when the press began over UI.
                mouseEventData.isClickUI = uiManager.IsPointerOverUI(touch.position);
                if (mouseEventData.isClickUI)
                {
                    return;
                }
                // A zero direction makes the raycast a point test at the touch's world position
                // against colliders on the wheel-item layer; GetTouchPos(true, ...) also caches
                // that position in the slot.
                hit = Physics2D.Raycast(GetTouchPos(true, mouseEventData, touch), Vector2.zero, 25f, 1 << LayerConst.WHEEL_ITEM);
                // Cleared on every press so a drag-out flag from the previous press of this finger
                // does not carry over.
                mouseEventData.isDragWheelItemOut = false;
                if (hit.collider != null)
                {
                    //如果点击的是轮子上的物体
                    if (hit.collider.gameObject.name.Equals("Close"))
                    {
                        mouseEventData.isClickUI = true;
                        return;
                    }
                    else if (hit.collider.gameObject.name.Equals("CloseSmall"))
                    {
                        ChangeWheelBtnState(1);
                        mouseEventData.isClickUI = true;
                        return;
                    }
                    tempWheelItem = hit.collider.gameObject.GetComponent<WheelItem>();
                    // A locked wheel item opens the purchase view instead of being taken.
                    if (tempWheelItem.lockObj.gameObject.activeSelf)
                    {
                        OCPurchaseView(true);
                        return; 
                    }
                    else if (!tempWheelItem.isExist)
                    {
                        // The item id comes from the GameObject name, so int.Parse throws
                        // FormatException for a name that is not a number.
                        OCPuzzleView(true, int.Parse(tempWheelItem.gameObject.name), tempWheelItem.wheelIndex);
                        ChangeWheelBtnState(2);
                        mouseEventData.isClickUI = true;
                        return;
                    }
                    // The wheel raycast below still runs and sets isClickWheel again: a hit keeps
                    // it true and also claims the spin, a miss clears it and the press falls
                    // through to scene-item handling.
                    mouseEventData.isClickWheel = true;
                    mouseEventData.isClickWheelItem = true;
                    //拿取物体
                    ItemMouseDown(hit.collider.gameObject.GetComponent<BaseItem>(), mouseEventData, touch);
                }
                else
                {
                    mouseEventData.isClickWheelItem = false;
                }

                //点击的是轮子并非物体
                hit = Physics2D.Raycast(GetTouchPos(true, mouseEventData, touch), Vector2.zero, 25f, 1 << LayerConst.WHEEL);
                if (hit.collider != null)
                {
                    mouseEventData.isClickWheel = true;
                    if (clrWheelTouchId == -1 || clrWheelTouchId == touch.fingerId)
                    {
                        clrWheelTouchId = touch.fingerId;
                        mouseEventData.downMousePos = touch.position;
                        scene.GetWheel().CalOriginPos();
                        //计算初始角度
                        lastAngle = scene.GetWheel().CalAngle(touch.position);
                        targetWlRotation = scene.GetWheel().GetWheelRotation();
                        isWlMove = true;
                        isWlInertiaMove = false;
                    }
                }
                else
                {
                    mouseEventData.isClickWheel = false;
                    if (isShowWheel)
                    {
                        // An expanded wheel is collapsed by a press elsewhere, and that press is
                        // treated as UI so its move and release do nothing.
                        ChangeWheelBtnState(0);
                        mouseEventData.isClickUI = true;
                        return;
                    }

                    //点击场景中可以拖动的物体
                    RaycastHit2D[] arr = Physics2D.RaycastAll(GetTouchPos(true, mouseEventData, touch), Vector2.zero, 25f, 1 << LayerConst.ITEM);
                    for (int i = 0; i < arr.Length; i++)
                    {
                        hit = arr[i];
                        if (hit.collider != null)
                        {
                            BaseItem script = hit.collider.gameObject.GetComponent<BaseItem>();
                            if (script.data.type == 12)
                            {//太阳 该物体可以拖动
                                break;
                            }
                            else if (script.data.canDrag) { break; }
                        }
                        if (i == arr.Length - 1) hit = arr[0];
                    }
                    if (hit.collider != null)
                    {
                        BaseItem script = hit.collider.gameObject.GetComponent<BaseItem>();
                        // The click effect is placed 0.01 toward the camera in z so it draws in
                        // front of the item; 2 is passed as its third argument.
                        Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + script.data.clickEfc, script.transform.position + new Vector3(0, 0, -0.01f), 2);
                        ItemMouseDown(script, mouseEventData, touch);
                        // Trigger type 1 fires an item's press events; releases use type 0.
                        TriggerEvent(mouseEventData.selectItem, 1);
                    }
                    else {
                        mouseEventData.selectItem = null;
                    }
                    // Runs for both outcomes, including no item, and decides between camera drag
                    // and item drag.
                    CheckIsClickItem(touch, mouseEventData);
                }
            }
            else if (mouseCheckModel == Const.GameConst.MouseCheckType.Origami)
            {
                // In origami mode only a UI object named "OrigamiArea" under the pointer counts;
                // the first match ends the search.
                List<RaycastResult> raycastResults = uiManager.GetRaycastObjects(touch.position);
                if (raycastResults.Count > 0)
                {
                    for (int i = 0; i < raycastResults.Count; i++)
                    {
                        if (raycastResults[i].gameObject.name.Equals("OrigamiArea"))
                        {//srcollview 点击区域
                            if (clrOrigamiTouchId == -1 || clrOrigamiTouchId == touch.fingerId)
                            {
                                clrOrigamiTouchId = touch.fingerId;
                                mouseEventData.downMousePos = touch.position;
                            }
                            break;
                        }
                    }
                }
            }
        }
        //物体点击
        private void ItemMouseDown(BaseItem script, MouseEventData mouseEventData, Touch touch)
        {
            if (script != null)
            {
                script.MouseDown(GetTouchPos(false, mouseEventData, touch));
            }
            mouseEventData.selectItem = script;
        }

        /// <summary>
        /// With nothing or a non-draggable item selected, the press becomes a camera drag if the
        /// camera is free or owned by this finger; every press ends by stopping camera motion, so a
        /// tap halts coasting.
        /// </summary>
        private void CheckIsClickItem(Touch touch, MouseEventData mouseEventData)
        {
            if (mouseEventData.selectItem == null || !mouseEventData.selectItem.data.canDrag)
            {//点击到的物体不可拖动
                if (clrCameraTouchId == -1 || clrCameraTouchId == touch.fingerId)
                {
                    clrCameraTouchId = touch.fingerId;
                    //保存上次的摄像机位置
                    targetCameraX = cameraManager.GetCameraPosition().x;
                    mouseEventData.downMousePos = touch.position;
                    mouseEventData.isClrCamera = true;
                }
                else
                {
                    mouseEventData.isClrCamera = false;
                }
                mouseEventData.isSelectDragItem = false;
            }
            else if (mouseEventData.selectItem.data.canDrag)
            {
                mouseEventData.isSelectDragItem = true;
            }
            isCameraMove = false;
            isCameraInertiaMove = false;
            isCameraUniformMove = false;
        }
        #endregion

        #region 运动
        /// <summary>
        /// 当前点击的物体移动
        /// </summary>
        private void TouchButton(Touch touch)
        {
            // Moves do nothing in origami mode.
            if (mouseCheckModel == Const.GameConst.MouseCheckType.Scene)
            {
                mouseEventData = mouseEvtData[touch.fingerId];
                //点击到UI
                if (mouseEventData.isClickUI)
                {
                    return;
                }
                //运动轮子
                if (mouseEventData.isClickWheel)
                {
                    // After an item has been dragged off the wheel, moves go to its clone, which
                    // follows the finger.
                    if (mouseEventData.isDragWheelItemOut && mouseEventData.selectItem != null)
                    {
                        mouseEventData.selectItem.MouseDrag(GetTouchPos(true, mouseEventData, touch));
                        return;
                    }
                    // Holding a wheel item while the finger leaves the wheel: the original is
                    // released, a clone keeps its name so the drop can parse the item id, and the
                    // clone becomes the selection, zoomed in and lifted.
                    if (mouseEventData.isClickWheelItem)
                    {//点击到了轮子上的物体
                        hit = Physics2D.Raycast(GetTouchPos(true, mouseEventData, touch), Vector2.zero, 25f, 1 << LayerConst.WHEEL);
                        if (hit.collider == null)
                        {
                            ItemMouseUp(mouseEventData.selectItem);

                            //拖拽从轮子中拿到的可以创造的物体
                            GameObject newDis = Object.Instantiate(mouseEventData.selectItem.gameObject);
                            newDis.name = mouseEventData.selectItem.gameObject.name;
                            mouseEventData.selectItem = newDis.GetComponent<WheelItem>();
                            mouseEventData.selectItem.ZoomIn();
                            mouseEventData.selectItem.DragMoveUp();
                            mouseEventData.isDragWheelItemOut = true;
                            return;
                        }
                    }

                    // Only the owning finger spins. Example: lastAngle 30, new angle 40, so the
                    // target rises by 10; a result of -5 wraps to 355 and 365 wraps to 5. One wrap
                    // per sample assumes the change is under 360.
                    if (clrWheelTouchId == touch.fingerId)
                    {
                        tempAngle = scene.GetWheel().CalAngle(touch.position);
                        targetWlRotation -= lastAngle - tempAngle;
                        if (targetWlRotation < 0)
                        {
                            targetWlRotation = 360 + targetWlRotation;
                        }
                        else if (targetWlRotation > 360)
                        {
                            targetWlRotation = targetWlRotation- 360;
                        }
                        lastAngle = tempAngle;
                    }
                    return;
                }
                // A selected scene item follows the finger whether or not it is draggable.
                if (mouseEventData.selectItem != null)
                {
                    mouseEventData.selectItem.MouseDrag(GetTouchPos(true, mouseEventData, touch));
                }
                //运动时所拿起的物体为不可拖拽物体时，摄像机随鼠标的移动移动
                if (!mouseEventData.isSelectDragItem)
                {
                    //只有没按到可拖动物体才可移动
                    if (mouseEventData.isClrCamera)
                    {
                        clrCameraTouchId = touch.fingerId;
                        // The camera target moves against the finger: a 100 pixel move right
                        // lowers the target by 100 * perWSize, and CalculateX is applied to the
                        // result. downMousePos is then reset so each sample adds only its own
                        // delta.
                        targetCameraX = cameraManager.CalculateX(targetCameraX - (touch.position.x - mouseEventData.downMousePos.x) * cameraManager.perWSize);
                        isCameraMove = true;
                        //鼠标上次的位置
                        mouseEventData.downMousePos = touch.position;
                    }
                }
                else
                {
                    //运动时所拿起的物体为可拖拽物体
                    if (clrCameraTouchId == -1 || clrCameraTouchId == touch.fingerId)
                    {
                        //要考虑到有两个手指点击物体的情况
                        //鼠标移动到边缘触发摄像机运动
                        if (touch.position.x <= moveMinXArea)
                        {
                            // Example with Screen.width 1000, so the band is 200: a touch at x 100
                            // gives (100 - 200) / 25 = -4, and x 0 gives -8. The animal animation
                            // speed is 1 - (-4 / 8) * 2 = 2, rising to 3 at the edge.
                            cameraMoveV = (touch.position.x - moveMinXArea) / 25;
                            isCameraMove = true;
                            isCameraUniformMove = true;
                            clrCameraTouchId = touch.fingerId;
                            if(mouseEventData.selectItem != null && mouseEventData.selectItem.data.scriptType == ItemScriptTypeConst.ANIMAL)
                            {//拿的是猫或狗
                                ((AnimalItem)mouseEventData.selectItem).SetAnimSpeed(1 - cameraMoveV / (moveMinXArea / 25) * 2);
                            }
                        }
                        else if (touch.position.x >= moveMaxXArea)
                        {
                            // Mirrors the left band using its width: at x 900, (200 - 100) / 25 =
                            // 4 and the animal speed is 1 + (4 / 8) * 2 = 2; at x 1000 the speed
                            // is 8.
                            cameraMoveV = (moveMinXArea - (Screen.width - touch.position.x)) / 25;
                            isCameraMove = true;
                            isCameraUniformMove = true;
                            clrCameraTouchId = touch.fingerId;
                            if (mouseEventData.selectItem != null && mouseEventData.selectItem.data.scriptType == ItemScriptTypeConst.ANIMAL)
                            {//拿的是猫或狗
                                ((AnimalItem)mouseEventData.selectItem).SetAnimSpeed(1 + cameraMoveV / (moveMinXArea / 25) * 2); 
                            }
                        }
                        else
                        {
                            // Back in the middle of the screen, scrolling stops, the camera claim
                            // is freed and animal animation returns to normal speed.
                            isCameraMove = false;
                            isCameraUniformMove = false;
                            clrCameraTouchId = -1;
                            if (mouseEventData.selectItem != null && mouseEventData.selectItem.data.scriptType == ItemScriptTypeConst.ANIMAL)
                            {//拿的是猫或狗
                                ((AnimalItem)mouseEventData.selectItem).SetAnimSpeed(1);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 松开按钮
        /// <summary>
        /// Releases do nothing in origami mode, and a finger whose press began over UI is ignored.
        /// </summary>
        private void TouchButtonUp(Touch touch)
        {
            if (mouseCheckModel == Const.GameConst.MouseCheckType.Scene)
            {
                mouseEventData = mouseEvtData[touch.fingerId];
                if (mouseEventData.isClickUI)
                {
                    return;
                }
                if (mouseEventData.isClickWheel)
                {
                    //点击在轮子上并移动物体随机在图片之外弹出
                    ItemMouseUp(mouseEventData.selectItem);
                    //将鼠标移到图片外松开出现物体
                    if (mouseEventData.isDragWheelItemOut)
                    {
                        // Dropping off the wheel creates a real item from the clone's name at the
                        // clone's position, with sound, an effect chosen by item type and a blink;
                        // dropping back on the wheel creates nothing. The clone is destroyed at
                        // once in both cases.
                        hit = Physics2D.Raycast(GetTouchPos(true, mouseEventData, touch), Vector2.zero, 25f, 1 << LayerConst.WHEEL);
                        if (hit.collider == null)
                        {
                            BaseItem newDragObj = scene.CreateItem(int.Parse(mouseEventData.selectItem.gameObject.name), mouseEventData.selectItem.transform.position);
                            if (newDragObj != null)
                            {
                                // An interstitial is only attempted for a drop made while input is
                                // enabled.
                                if(canTouch) ShowInterstitial();
                                ItemMouseUp(newDragObj);
                                Singleton<AudioManager>.Instance.PlaySound("sound_explode");
                                if (newDragObj.data.type == ItemTypeConst.MIDDLE_ANIM)
                                {//震动物体 
                                    Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_2", newDragObj.transform.position, 1f);
                                }
                                else if (newDragObj.data.type == ItemTypeConst.BIG_ANIM)
                                {
                                    Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_3", newDragObj.transform.position, 1f);
                                }
                                else
                                {
                                    Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", newDragObj.transform.position, 1f);
                                }
                                newDragObj.ShowBlinkEfc();
                            }
                        }
                        Object.DestroyImmediate(mouseEventData.selectItem.gameObject);
                    }
                    else
                    {
                        // wlMoveV at release is the last easing speed, gap / 0.07, so a gap over 7
                        // degrees coasts. Example: a 10 degree gap gives about 143, above 100, so
                        // the wheel coasts; otherwise it keeps easing.
                        if (Mathf.Abs(wlMoveV) > 100f)
                        {
                            isWlInertiaMove = true;
                        }
                        else
                        {
                            isWlInertiaMove = false;
                        }
                        isWlMove = true;
                    }
                    return;
                }
                // A non-draggable item only gets its release events when the finger lifts over
                // that same item; sliding off cancels the click.
                if (!mouseEventData.isSelectDragItem)
                {
                    hit = Physics2D.Raycast(GetTouchPos(true, mouseEventData, touch), Vector2.zero, 25f, 1 << LayerConst.ITEM);
                    if (hit.collider != null)
                    {
                        BaseItem script = hit.collider.gameObject.GetComponent<BaseItem>();
                        if (script == mouseEventData.selectItem)//该点击物体为可拖动物体
                        {
                            TriggerEvent(mouseEventData.selectItem, 0);
                            ItemMouseUp(mouseEventData.selectItem); //物体放下
                        }
                    }
                }
                else
                {
                    TriggerEvent(mouseEventData.selectItem, 0);
                    ItemMouseUp(mouseEventData.selectItem); //物体放下
                }
                // The selection is always cleared, and the camera claim is freed only by the
                // finger that holds it.
                mouseEventData.selectItem = null;
                if (clrCameraTouchId == touch.fingerId)
                {
                    clrCameraTouchId = -1;
                }
                if (!mouseEventData.isSelectDragItem)
                {
                    //只有没按到可拖动物体才可移动
                    if (mouseEventData.isClrCamera)
                    {
                        // cameraMoveV is the last easing speed, gap / 0.03, so a gap over 0.45
                        // units coasts on; a smaller one keeps easing to the target. After an item
                        // drag the camera stops, which ends edge scrolling.
                        if (Mathf.Abs(cameraMoveV) > 15f)
                        {
                            isCameraInertiaMove = true;
                        }
                        else
                        {
                            isCameraInertiaMove = false;
                        }
                        isCameraMove = true;
                    }
                }
                else
                {
                    isCameraMove = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Android only; requests one interstitial and waits until ShowInterstitial has shown it
        /// before asking again.
        /// </summary>
        public void LoadInterstitial()
        {
            if (ClientConfig.PLATFORM != PlatformType.Android) return;
            if (!isLoadAdmob)
            {
                isLoadAdmob = true;
                admob.Admob.Instance().loadInterstitial();
            }
        }
        /// <summary>
        /// A ready ad is shown and isLoadAdmob is cleared so the next LateUpdate requests a new
        /// one; if it isn't ready, only a new load is asked for and the flag stays as it is.
        /// </summary>
        public void ShowInterstitial()
        {
            if (ClientConfig.PLATFORM != PlatformType.Android) return;
            admob.Admob admob2 = admob.Admob.Instance();
            if (admob2.isInterstitialReady())
            {
                isLoadAdmob = false;
                admob2.showInterstitial();
            }
            else
            {
                admob2.loadInterstitial();
            }
        }

        /// <summary>
        /// 购买回调
        /// </summary>
        private void OnPurchasingResult(BaseEvent evt)
        {
            if((bool)evt.Parameters)
            {
                Singleton<SaveManager>.Instance.isUnlockPuzzle = true;
                if(scene != null) scene.UnlockPuzzles();
                OCPurchaseView(false);
                OCValidationView(false, 0);
            }
        }

        /// <summary>
        /// Payload is the int validation type passed to the validation view.
        /// </summary>
        private void OnValidation(BaseEvent evt)
        {
            OCValidationView(true, (int)evt.Parameters);
        }

        /// <summary>
        /// Payload layout: [0] the item, [1] the trigger type matched against each click event.
        /// </summary>
        private void OnTriggerItemEvt(BaseEvent evt)
        {
            object[] proj = (object[])evt.Parameters;
            TriggerEvent((BaseItem)proj[0], (int)proj[1]);
        }

        /// <summary>
        /// Runs an item's click events whose triggerType matches: 1 on press from TouchButtonDown,
        /// 0 on release. The clickEvts list is taken before the loop, so it keeps iterating the
        /// original item's events even after a change swaps the item.
        /// </summary>
        private void TriggerEvent(BaseItem script, int triggerType)
        {
            if (script == null) return;
            if (script.data.hadClickEvt)
            {
                if (script.data.clickEvts != null)
                {
                    List<EventData> clickEvts = script.data.clickEvts;
                    for (int i = 0; i < clickEvts.Count; i++)
                    {
                        EventData cEvt = clickEvts[i];
                        // A triggerProb of 0 always fires; otherwise Random.Range(0, 100) gives an
                        // int from 0 to 99, so a value of 30 fires about 30% of the time and 100
                        // or more always fires.
                        if (cEvt.triggerProb == 0 || cEvt.triggerProb > Random.Range(0, 100))
                        {
                            if (cEvt.triggerType == triggerType)
                            {
                                if (cEvt.subType == GameConst.CLICK_EVT_CHANGE)
                                {//改变物体
                                    // script now refers to the replacement item, so the type
                                    // checks below and any later event in this loop act on the new
                                    // item.
                                    script = scene.ChangeItem(script, cEvt.param_1);
                                    if (script.data.type == ItemTypeConst.MOON)
                                    {//打开天日环境
                                        scene.SetSunMoonEnvironment(false);
                                        scene.SetStarAlpha(0);
                                    }
                                    else if (script.data.type == ItemTypeConst.SUN)
                                    {//打开黑夜环境
                                        scene.SetSunMoonEnvironment(true);
                                    }
                                    else if (script.data.type == ItemTypeConst.BONFIRE_1)
                                    {//点火
                                        ((BonfireItem)script).HideFireEfc();
                                    }
                                    else if (script.data.type == ItemTypeConst.BONFIRE_2)
                                    {//灭火
                                        ((BonfireItem)script).ShowFireEfc();
                                    }
                                }
                                else if (cEvt.subType == GameConst.CLICK_EVT_CHANGE_OTHER)
                                {//改变组
                                    // Subtype 2 changes every item index listed in param_2 to
                                    // param_1.
                                    for (int j = 0; j < cEvt.param_2.Length; j++)
                                    {
                                        scene.ChangeItem(cEvt.param_2[j], cEvt.param_1);
                                    }
                                }
                                else if (cEvt.subType == GameConst.CLICK_EVT_CREATE)
                                {//创造物体
                                    // param_2[0] is the item id to create and param_2[1] is the
                                    // most copies this item may create. createIndexs counts the
                                    // copies already made.
                                    if (script.createIndexs.Count < cEvt.param_2[1])
                                    {
                                        // The new item appears at the clicking item's position,
                                        // and a cloud is sent flying with a sound; only a created
                                        // item is recorded.
                                        BaseItem newObj = scene.CreateItem(cEvt.param_2[0], script.transform.position);
                                        if (newObj != null)
                                        {
                                            if (newObj.data.scriptType == ItemScriptTypeConst.CLOUD)
                                            {
                                                ((CloudItem)newObj).Fly();
                                                Singleton<AudioManager>.Instance.PlaySound("sound_drag");
                                            }
                                            script.createIndexs.Add(newObj.itemIndex);
                                         }
                                    }
                                }
                                else if (cEvt.subType == GameConst.CLICK_EVT_SHAKE)
                                {//震动
                                    // param_1 is passed straight to the item's Shake.
                                    script.Shake(cEvt.param_1);
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 当物体松开时
        /// </summary>
        private void ItemMouseUp(BaseItem item)
        {
            if (item != null)
            {
                if (item.MouseUp())
                {
                    //变动物体位置
                    scene.UpdateMapArchivePosition(item, true);
                }
                item = null;
            }
        }

        /// <summary>
        /// 改变鼠标点击类型
        /// </summary>
        private void ChangeMouseCheckModel(Const.GameConst.MouseCheckType val)
        {
            // Setting the current mode again does nothing.
            if (val == mouseCheckModel)
            {
                return;
            }
            // Held fingers are released while still in the old mode, so its handlers let go of them.
            if (val == Const.GameConst.MouseCheckType.Origami)
            {
                ReleaseAllTouch();
            }
            else
            {
                // Leaving origami mode frees the origami area claim.
                clrOrigamiTouchId = -1;
            }
            mouseCheckModel = val;
        }

        /// <summary>
        /// 模拟所有接触之前接触全部置空
        /// </summary>
        public void ReleaseAllTouch()
        {
            if (Input.touchCount > 0 && Input.touchCount < 6)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    touch = Input.GetTouch(i);
                    TouchButtonUp(touch);
                }
            }
        }

        /// <summary>
        /// With isCalMousePos true the screen point is converted to world space and cached in the
        /// slot; with false the cached value is returned unchanged. Only x and y of the result are
        /// kept.
        /// </summary>
        private Vector2 GetTouchPos(bool isCalMousePos, MouseEventData data, Touch touch)
        {
            if (isCalMousePos)
            {
                data.mousePos = Camera.main.ScreenToWorldPoint(touch.position);
            }
            return data.mousePos;
        }

        /// <summary>
        /// Payload is the int item index; false is passed as the second RemoveItem argument.
        /// </summary>
        public void OnRemoveItem(BaseEvent evt)
        {
            if (scene != null)
            {
                scene.RemoveItem((int)evt.Parameters, false);
            }
        }

        private void OnCreateItem(BaseEvent evt)
        {
            if (scene != null)
            {
                // Payload layout: [0] item id, [1] a third CreateItem argument, [2] a Vector3
                // position, which is cut down to 2D, [3] the map event that asked, which ends here.
                object[] proj = (object[])evt.Parameters;
                scene.CreateItem((int)proj[0], (Vector2)((Vector3)proj[2]), (int)proj[1]);
                scene.GetMap().EndEvent((int)proj[3]);
            }
        }

        /// <summary>
        /// Payload layout: [0] item index, [1] new value for ChangeItemByIndex. The changed item
        /// then refreshes its overlaps and goes through ItemMouseUp, which may save its position.
        /// </summary>
        private void OnChangeItem(BaseEvent evt)
        {
            if (scene != null)
            {
                object[] proj = (object[])evt.Parameters;
                Trace.Info(((int)proj[0]) + " " + ((int)proj[1]));
                scene.ChangeItemByIndex((int)proj[0], (int)proj[1]);
                BaseItem item = scene.GetItem((int)proj[0]);
                if (item != null)
                {
                    item.GetOverlapAllCollider();
                    ItemMouseUp(item);
                }
            }
        }

        /// <summary>
        /// Payload order is [0] the bool, [1] the item index, reversed from the call's argument
        /// order.
        /// </summary>
        private void OnHideOrShowItem(BaseEvent evt)
        {
            if (scene != null)
            {
                object[] proj = (object[])evt.Parameters;
                scene.HideOrShowItem((int)proj[1], (bool)proj[0]);
            }
        }

        /// <summary>
        /// Payload layout: [0] item index, [1] Vector2 scale.
        /// </summary>
        private void OnChangeItemScale(BaseEvent evt)
        {
            if (scene != null)
            {
                object[] proj = (object[])evt.Parameters;
                scene.SetItemScale((int)proj[0], (Vector2)proj[1]);
            }
        }

        /// <summary>
        /// Payload layout: [0] item index, [1] Color.
        /// </summary>
        private void OnChangeItemColor(BaseEvent evt)
        {
            if (scene != null)
            {
                object[] proj = (object[])evt.Parameters;
                scene.SetItemColor((int)proj[0], (Color)proj[1]);
            }
        }

        private void OnUpdateOrigamiData(BaseEvent evt)
        {
            if (scene != null)
            {
                scene.GetWheel().UpdateItems();
            }
        }

        /// <summary>
        /// Payload layout: [0] item index, [1] bool passed to ShakeItem.
        /// </summary>
        private void OnShakeItem(BaseEvent evt)
        {
            if (scene != null)
            {
                object[] proj = (object[])evt.Parameters;
                scene.ShakeItem((int)proj[0], (bool)proj[1]);
            }
        }

        /// <summary>
        /// Payload layout: [0] bool, [1] Transform, passed to FireItem in that order.
        /// </summary>
        private void OnFireItem(BaseEvent evt)
        {
            object[] proj = (object[])evt.Parameters;
            scene.FireItem((bool)proj[0], (Transform)proj[1]);
        }

        /// <summary>
        /// Payload layout: [0] bool, [1] Transform, passed to ShowRain in that order.
        /// </summary>
        private void OnShowRain(BaseEvent evt)
        {
            object[] proj = (object[])evt.Parameters;
            scene.ShowRain((bool)proj[0], (Transform)proj[1]);
        }

        /// <summary>
        /// Payload is the float light intensity.
        /// </summary>
        private void OnChangeLight(BaseEvent evt)
        {
            ChangeLight((float)evt.Parameters);
        }

        /// <summary>
        /// 改变环境亮度
        /// </summary>
        public void ChangeLight(float val)
        {
            // The light is set even with no scene; the scene effects follow only while one exists.
            light.intensity = val;
            if (scene != null)
            {
                // Maps intensity 0.2 to darkness 1 and 0.7 to darkness 0, e.g. 0.45 gives 0.5;
                // values outside that range are passed on unclamped, so 1.0 gives -0.6.
                float darkness = 1 - ((val - 0.2f) / 0.5f);
                scene.SetStarAlpha(darkness);
                scene.SetFireLightness(darkness);
                scene.SetSkyColor(1 - darkness);
                // At 0.7 and above the stars are hidden; lower values leave their visibility as it
                // is.
                if (val >= 0.7f)
                {
                    scene.SetStarVisible(false);
                }
            }
        }
        /// <summary>
        /// Payload is a float passed to the map layers and sun and moon; the wheel is placed 1 unit
        /// left of the camera x.
        /// </summary>
        private void OnCameraPosChange(BaseEvent evt)
        {
            if (scene != null && scene.GetMap() != null)
            {
                scene.GetMap().SetLayerPosition((float)evt.Parameters);
                 scene.UpdateSceneMusic();
                scene.UpdateSunMoonPosition((float)evt.Parameters);
                if (scene.GetWheel() != null)
                {
                    scene.GetWheel().SetPosition(cameraManager.GetCameraPosition().x - 1);
                }
            }
        }

        /// <summary>
        /// Payload layout: [0] item index, [1] Vector3 rotation.
        /// </summary>
        private void OnChangeItemRotation(BaseEvent evt)
        {
            if (scene != null)
            {
                object[] proj = (object[])evt.Parameters;
                scene.SetItemRotation((int)proj[0], (Vector3)proj[1]);
            }
        }

        #region save
        /// <summary>
        /// 保存场景信息
        /// </summary>
        public void SaveMapArchive()
        {
            // Saves only while a game is running, so a call during loading or on the main view
            // does nothing.
            if (scene != null && isGameStart)
            {
                scene.SaveMapArchive();
            }
        }
        #endregion

        #region 打开或者关闭View
        /// <summary>
        /// 返回到主界面
        /// </summary>
        public void BackToMainView()
        {
            // Saves before isGameStart is cleared, since SaveMapArchive would skip the save
            // afterwards.
            if (scene != null)
            {
                scene.SaveMapArchive();
            }
            isGameStart = false;
            // An existing loading view is reused; a new one appears with the extra 2f argument.
            if (loadingView == null)
            {
                loadingView = new LoadingView(this);
                loadingView.IsAppear(true, 2f);
            }
            loadingView.Bind("game.loading_view_appear", OnBackToMainViewLoadingViewOpen);
            loadingView.Open();
        }

        /// <summary>
        /// Tear-down runs once the loading view covers the screen: the game view is destroyed, the
        /// scene cleared and dropped, assets cleared, and the main view opened, whose VIEW_OPEN
        /// then closes the loading view.
        /// </summary>
        private void OnBackToMainViewLoadingViewOpen(BaseEvent evt)
        {
            OCGameView(false);

            scene.ClearScene();
            scene = null;
            Singleton<AssetBundleManager>.Instance.ClearAssets(true);

            if (mainView == null)
            {
                mainView = new MainView(this);
            }

            mainView.Bind(ViewEvent.VIEW_OPEN, OnBackToMainViewOpen);
            mainView.Open();
            Singleton<AudioManager>.Instance.PlayMusic("music_main_view");
        }

        private void OnBackToMainViewOpen(BaseEvent evt)
        {
            if (loadingView != null)
            {
                loadingView.CloseView();
            }
        }

        /// <summary>
        /// 清空存档
        /// </summary>
        public void ClearArchive()
        {
            // Clears the in-memory item archive and then the saved one.
            model.itemArchiveData.Clear();
            Singleton<SaveManager>.Instance.ClearArchive();
        }

        /// <summary>
        /// 下雨
        /// </summary>
        public void PlayRainEfc(Vector2 point)
        {
            if (scene != null)
            {
                scene.PlayRainEfc(point);
            }
        }

        /// <summary>
        /// 打雷
        /// </summary>
        public void PlayThunderEfc(Vector2 point)
        {
            if (scene != null)
            {
                scene.PlayThunderEfc(point);
            }
        }

        /// <summary>
        /// 拖拽物体演示
        /// </summary>
        public void PlayDragDemoAnim(int wheelIndex)
        {
            // Order: input is disabled, releasing held fingers, the game view is masked, and the
            // puzzle view is closed, which reopens the game view and returns to scene mode, before
            // the demo plays.
            IsCanTouch(false);
            SetGameViewMaskActive(true);
            OCPuzzleView(false);
            if (scene != null)
            {
                scene.PlayDragDemoAnim(wheelIndex);
            }
        }

        /// <summary>
        /// 是否可以接受所有输入
        /// </summary>
        public void IsCanTouch(bool val)
        {
            // Disabling input releases held fingers first; enabling it restores nothing else.
            canTouch = val;
            if (!canTouch)
            {
                ReleaseAllTouch();
            }
        }

        public void SetGameViewMaskActive(bool val)
        {
            // Does nothing when no game view is open; val is passed straight to CanOperate.
            if (gameView != null)
            {
                gameView.CanOperate(val);
            }
        }

        #region OpenorClose
        private void OCMainView(bool val)
        {
            // true opens, creating the view if needed; false destroys it and clears the field.
            if (val)
            {
                if (mainView == null)
                {
                    mainView = new MainView(this);
                }
                mainView.Open();
            }
            else
            {
                if (mainView != null)
                {
                    mainView.Destroy();
                    mainView = null;
                }
            }
        }

        public void OCGameView(bool val)
        {
            if (val)
            {
                if (gameView == null)
                {
                    gameView = new GameView(this);
                }
                gameView.Open();
            }
            else
            {
                if (gameView != null)
                {
                    gameView.Destroy();
                    gameView = null;
                }
            }
        }

        /// <summary>
        /// 是否打开购买界面
        /// </summary>
        public void OCPurchaseView(bool val)
        {
            if (val)
            {
                if (purchaseView == null)
                {
                    purchaseView = new PurchaseView(this);
                }
                purchaseView.Open();
            }
            else
            {
                if (purchaseView != null)
                {
                    purchaseView.Destroy();
                    purchaseView = null;
                }
            }
        }

        /// <summary>
        /// 是否打开验证状态界面
        /// </summary>
        public void OCValidationView(bool val = false, int type = 0)
        {
            // The type is written before every Open, so a view already open is reopened with the
            // new type.
            if (val)
            {
                if (validationView == null)
                {
                    validationView = new ValidationView(this);
                }
                validationView.validationType = type;
                validationView.Open();
            }
            else
            {
                if (validationView != null)
                {
                    validationView.Destroy();
                    validationView = null;
                }
            }
        }

        public void OCPuzzleView(bool val, int itemId = 0, int wheelIndex = -1)
        {
            if (val)
            {
                // VIEW_OPEN is bound only on a new instance, and closing destroys the instance, so
                // each open after a close binds again.
                if (puzzleView == null)
                {
                    puzzleView = new PuzzleView(this);
                    puzzleView.Bind(ViewEvent.VIEW_OPEN, OnPuzzleViewOpen);
                }

                // A positive item id opens the create-item puzzle, view type 1; otherwise the
                // plain puzzle, type 0.
                if (itemId > 0)
                { //打开创造物体拼图
                    puzzleView.SetViewType(1, itemId, wheelIndex);
                }
                else
                { //打开普通拼图
                    puzzleView.SetViewType(0, itemId, wheelIndex);
                }
                puzzleView.Open();

                // The game view is hidden with Close(false), not destroyed, so OCGameView(true) on
                // close reopens the same instance.
                if (gameView != null) gameView.Close(false);

                ChangeWheelBtnState(0);
            }
            else
            {
                if (puzzleView != null)
                {
                    // A puzzle opened from the wheel, index 0 or above, puts the wheel buttons
                    // back into state 1 on close.
                    if (puzzleView.curWheelIndex >= 0)
                    {
                        ChangeWheelBtnState(1);
                    }
                    puzzleView.Destroy();
                    puzzleView = null;
                }
                OCGameView(true);
                // Returning to scene mode frees the origami claim; it has no effect if the mode
                // was already Scene.
                ChangeMouseCheckModel(Const.GameConst.MouseCheckType.Scene);
            }
        }

        /// <summary>
        /// State 0 collapses the wheel; any other state marks it shown and records and saves that
        /// origami was opened, which ends the hint shake in LateUpdate. Nothing happens without a
        /// scene and wheel.
        /// </summary>
        public void ChangeWheelBtnState(int val)
        {
            if (scene != null && scene.GetWheel() != null)
            {
                scene.GetWheel().ChangeBtnState(val);
                if (val == 0)
                {
                    isShowWheel = false;
                }
                else
                {
                    isShowWheel = true;
                    isOpenOrigami = true;
                    Singleton<SaveManager>.Instance.isOpenOrigami = true;
                }
            }
        }

        /// <summary>
        /// Input switches to origami mode only once the puzzle view is open, and held fingers are
        /// released under scene handling first.
        /// </summary>
        private void OnPuzzleViewOpen(BaseEvent evt)
        {
            puzzleView.UnBind(ViewEvent.VIEW_OPEN, OnPuzzleViewOpen);
            ChangeMouseCheckModel(Const.GameConst.MouseCheckType.Origami);
        }
        #endregion
        #endregion
    }
}
