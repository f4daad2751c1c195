/*
 * Loads and runs one map level: it builds the map, creates the wheel once, registers one model
 * loader per distinct model reachable from the saved or authored items, and counts completions in
 * needLoadResNum. When every model has arrived, a second counted phase preloads effect prefabs
 * into the object pool, and then InitItems instantiates every archive entry and tells the
 * controller the scene is ready. After that, every add or remove goes through InitItem and
 * RemoveItem, which keep the live items list and model.itemArchiveData in step by item index. Each
 * frame, Update ticks the items, picks a random visible animal to blink, and sets fire and rain
 * loop volumes by camera visibility.
 */
using Game.Component;
using Game.Component.Item;
using Game.Const;
using Game.Core;
using Game.Core.Loader;
using Game.Main.Controller;
using Game.Main.Event;
using Game.Main.Model.Scene;
using Game.Manager;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Main.View.Scene
{
    /// <summary>
    /// Singleton scene view; SetController must be called before loading finishes, because the
    /// final load step and the drag demo both call the controller.
    /// </summary>
    public class Scene : Singleton<Scene>
    {
        /// <summary>
        /// Reused across InitMap calls and only dropped by ClearScene.
        /// </summary>
        private Map map;
        /// <summary>
        /// Created only once and kept across maps until ClearScene nulls it, so later maps skip its
        /// load step.
        /// </summary>
        private Wheel wheel;

        private SceneModel model;
        /// <summary>
        /// Shared by two load phases: first the number of model loaders started, then the number of
        /// effect prefabs; each completion decrements it and reaching zero starts the next phase.
        /// </summary>
        private int needLoadResNum;
        private SceneController clr;
        private AudioManager audioManager;
        private CameraManager cameraManager;

        /// <summary>
        /// Scratch slot for the Update loop.
        /// </summary>
        private BaseItem tempItem;
        /// <summary>
        /// Live items in the scene; every lookup by index or id is a linear scan of this list.
        /// </summary>
        private List<BaseItem> items = new List<BaseItem>();
        /// <summary>
        /// Subset of items whose scriptType is ANIMAL, capped at 28 by CheckAnimalAmount.
        /// </summary>
        private List<BaseItem> animals = new List<BaseItem>();
        private SunMoonItem sunMoon;
        private StarItem star;
        /// <summary>
        /// Item ids already visited by AddModelLoader; it stops the recursion from revisiting ids
        /// that refer to each other.
        /// </summary>
        private List<int> itemIds = new List<int>();
        /// <summary>
        /// Effect paths collected while scanning item data, loaded into the pool after all models
        /// arrive.
        /// </summary>
        private List<string> preLoadRess = new List<string>();
        private List<BonfireItem> bonfires = new List<BonfireItem>();

        private AudioPlayer fireAudioPlayer;
        private AudioPlayer rainAudioPlayer;
        /// <summary>
        /// Transforms currently registered as burning; Update sets the fire loop's volume by
        /// whether any of them is on camera.
        /// </summary>
        private List<Transform> fireItems = new List<Transform>();
        private bool isFireItemInCamera;
        /// <summary>
        /// Transforms currently registered as raining, used the same way for the rain loop.
        /// </summary>
        private List<Transform> rainItems = new List<Transform>();
        private bool isRainItemInCamera;

        /// <summary>
        /// Seconds until the next blink may happen; it stays negative while no animal is on camera.
        /// </summary>
        private float blinkTime;
        /// <summary>
        /// Indices into items of animals on camera this frame, rebuilt each Update.
        /// </summary>
        private List<int> blinkIds = new List<int>();

        /// <summary>
        /// One loader per model name, so items sharing a model share a loader; InitItem
        /// instantiates from the loader's resource, and CreateItem refuses ids whose model is
        /// missing here.
        /// </summary>
        public Dictionary<string, ResourceLoader> modelLoaderDic = new Dictionary<string, ResourceLoader>();

        public Scene()
        {
            model = Singleton<SceneModel>.Instance;
            audioManager = Singleton<AudioManager>.Instance;
            cameraManager = Singleton<CameraManager>.Instance;
        }

        public void SetController(SceneController controller)
        {
            clr = controller;
        }

        /// <summary>
        /// InitData runs before the bind, so leftover loaders and archive data from a previous map
        /// are gone before the new map reports completion; the handler is unbound again in
        /// MapLoadComplete, so repeated calls do not stack handlers.
        /// </summary>
        public void InitMap(int mapId)
        {
            if (map == null)
            {
                map = new Map();
            }

            InitData();
            map.mapId = mapId;
            map.Bind(LoadEvent.LOAD_COMPLETE, OnMapLoadComplete);
            map.Init();
        }

        /// <summary>
        /// Destroys every model loader before the dictionary is cleared; clearing first would lose
        /// the references. Effect loaders never enter the dictionary because each one destroys
        /// itself in OnResLoadComplete.
        /// </summary>
        private void InitData()
        {
            needLoadResNum = 0;
            foreach (KeyValuePair<string, ResourceLoader> kvp  in modelLoaderDic)
            {
                kvp.Value.Destroy();
            }
            sunMoon = null;
            star = null;
            fireItems.Clear();
            rainItems.Clear();
            bonfires.Clear();
            itemIds.Clear();
            animals.Clear();
            modelLoaderDic.Clear();
            model.InitData();
            preLoadRess.Clear();
            items.Clear();
        }

        /// <summary>
        /// The archive must be parsed before LoadModel reads itemArchiveData. On the first map the
        /// wheel's own completion continues the chain; on later maps the wheel already exists and
        /// the chain continues directly.
        /// </summary>
        private void OnMapLoadComplete(BaseEvent evt)
        {
            model.ParseArchiveData(map.mapId);
            map.InitOtherItemsPosition();

            if (wheel == null)
            {
                wheel = new Wheel();
                wheel.Bind(LoadEvent.LOAD_COMPLETE, OnWheelLoadComplete);
                wheel.Init();
            }
            else
            {
                MapLoadComplete();
            }
        }

        private void OnWheelLoadComplete(BaseEvent evt)
        {
            MapLoadComplete();
        }

        /// <summary>
        /// sunMoon is still null here because InitData cleared it, so UpdateSceneMusic passes 0
        /// until InitItems finds a moon.
        /// </summary>
        private void MapLoadComplete()
        {
            cameraManager.SetBorder(map.sceneLayerBorder);
            cameraManager.ResetPosition();
            audioManager.SetSceneMusic(map.sceneLayerAudio);
            UpdateSceneMusic();

            map.UnBind(LoadEvent.LOAD_COMPLETE, OnMapLoadComplete);
            LoadModel();
        }

        /// <summary>
        /// A non-empty archive means a saved layout, so the authored children under the three
        /// layers are destroyed and loaders come from the archive. An empty archive turns the
        /// authored children into archive entries instead. Origami config items are registered in
        /// both cases.
        /// </summary>
        private void LoadModel()
        {
            if (model.itemArchiveData.Count != 0)
            {
                ClearItems();
                for (int i = 0; i < model.itemArchiveData.Count; i++)
                {
                    ItemData itemData = model.itemArchiveData[i].data;
                    AddModelLoader(itemData, itemData.id);
                }
            }
            else
            {
                AddItemModelLoader(map.sceneLayerItem, GameConst.LAYER_SCENE);
                AddItemModelLoader(map.distLayerItem, GameConst.LAYER_DIST);
                AddItemModelLoader(map.foreLayerItem, GameConst.LAYER_FORE);
            }

            for (int i = 0; i < model.origamiConfig.Length; i++)
            {
                AddModelLoader(null, model.origamiConfig[i].itemId);
            }

            // Each registered loader starts and adds one to the counter that OnModelLoadComplete
            // decrements.
            foreach (KeyValuePair<string, ResourceLoader> kvp in modelLoaderDic)
            {
                kvp.Value.Load();
                needLoadResNum++;
            }
        }

        /// <summary>
        /// Converts authored children into archive entries. Each child's name must parse as an
        /// integer item id, or int.Parse throws FormatException; the scale, skin and animation come
        /// from the item data, and the colour starts at 255, 255, 255.
        /// </summary>
        private void AddItemModelLoader(Transform trans, int layer)
        {
            int childCount = trans.childCount;
            // Walks backwards because DestroyImmediate removes each child from the hierarchy at
            // once, which would shift the indices of any children still ahead in a forward loop.
            for (int i = childCount - 1; i >= 0; i--)
            {
                Transform child = trans.GetChild(i);
                ItemData itemData = model.GetItemData(int.Parse(child.name), true);
                // Index -1 makes InitItem assign a fresh index through GenerateItemIndex later.
                ItemArchiveData itemArchiveData = model.NewItemArchiveData(itemData, -1,
                    child.position.x, child.position.y, itemData.scaleX, layer, itemData.skin, itemData.anim, new List<int>(), new List<int>(), 255, 255, 255);
                model.itemArchiveData.Add(itemArchiveData);
                AddModelLoader(itemData, itemData.id);
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
        }

        public void PlayDragDemoAnim(int wheelIndex)
        {
            // The coroutine runs on Client.Instance and keeps running until the wheel becomes
            // null, which ClearScene causes.
            Client.Instance.StartCoroutine(StartPlayDragDemoAnim(wheelIndex));
        }

        /// <summary>
        /// Scripted drag from a wheel slot to the screen centre, driven by dragDemoAnimStage: 0
        /// waits 0.2 s, 1 presses at the slot with an invisible finger, 2 fades the finger in over
        /// 1 s, 3 drags, 4 waits 0.2 s, 5 releases, and 6 gives control back. time grows every
        /// frame and is reset where a stage needs its own clock.
        /// </summary>
        IEnumerator StartPlayDragDemoAnim(int wheelIndex)
        {
            
            int dragDemoAnimStage = 0;
            float time = 0;
            Vector3 targetPos = Vector3.zero;
            Vector3 position = Vector3.zero;

            while (wheel != null)
            {

                if (dragDemoAnimStage == 0)
                {
                    if (time > 0.2f)
                    {
                        dragDemoAnimStage++;
                    }
                }
                else if (dragDemoAnimStage == 1)
                {
                    position = wheel.GetItemContainerPosition(wheelIndex);
                    clr.IsDontMoveWheel(true);
                    // Touch phase 0 starts the simulated press at the slot's screen position,
                    // while IsDontMoveWheel(true) holds the wheel still during the drag.
                    clr.SimulateTouch(0, Camera.main.WorldToScreenPoint(position));
                    wheel.SetFingerAlpha(0);
                    wheel.SetFingerVisible(true);
                    wheel.SetFingerPosition(new Vector3(position.x, position.y, -6f));
                    dragDemoAnimStage++;
                    time = 0;
                }
                else if (dragDemoAnimStage == 2)
                {
                    if (time >= 1f)
                    {
                        wheel.SetFingerAlpha(1);
                        time = 0;
                        dragDemoAnimStage++;
                        // Screen centre in world space; z is forced to -6 to match the finger,
                        // otherwise the equality test in stage 3 could never become true.
                        targetPos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));
                        targetPos = new Vector3(targetPos.x, targetPos.y, -6f);
                    }
                    else
                    {
                        // Linear fade: with time 0.5 the alpha is 0.5, and it reaches 1 after one
                        // second.
                        wheel.SetFingerAlpha(time / 1);
                    }
                }
                else if (dragDemoAnimStage == 3)
                {
                    // MoveTowards never overshoots, so the finger eventually lands exactly on
                    // targetPos; each frame moves it at most deltaTime * 4 units, about 0.067 at
                    // 60 fps.
                    if (wheel.GetFingerPosition() != targetPos)
                    {
                        position = Vector3.MoveTowards(wheel.GetFingerPosition(), targetPos, Time.deltaTime * 4f);
                        // Touch phase 1 feeds every intermediate position to the controller as a
                        // drag.
                        clr.SimulateTouch(1, Camera.main.WorldToScreenPoint(position));
                        wheel.SetFingerPosition(position);
                    }
                    else
                    {
                        time = 0;
                        dragDemoAnimStage++;
                    }
                }
                else if (dragDemoAnimStage == 4)
                {
                    if (time > 0.2f)
                    {
                        dragDemoAnimStage++;
                    }
                }
                else if (dragDemoAnimStage == 5)
                {
                    wheel.SetFingerVisible(false);
                    // Touch phase 2 releases at the finger's final position.
                    clr.SimulateTouch(2, Camera.main.WorldToScreenPoint(wheel.GetFingerPosition()));
                    dragDemoAnimStage++;
                }
                else if (dragDemoAnimStage == 6)
                {
                    // After this stage dragDemoAnimStage is 7, which no branch handles, so the
                    // loop only waits each frame until the wheel is null.
                    clr.IsCanTouch(true);
                    clr.IsDontMoveWheel(false);
                    clr.SetGameViewMaskActive(false);
                    dragDemoAnimStage++;
                }

                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Removes authored layer children before an archive-based load so they are not shown
        /// alongside the saved items.
        /// </summary>
        private void ClearItems()
        {
            ClearItem(map.sceneLayerItem);
            ClearItem(map.distLayerItem);
            ClearItem(map.foreLayerItem);
        }

        private void ClearItem(Transform trans)
        {
            int childCount = trans.childCount;
            // Backwards for the same reason as in AddItemModelLoader.
            for (int i = childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.DestroyImmediate(trans.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Recursively registers a loader for this item's model and for every item it can turn into
        /// or spawn: fatId, changeIds, click-event targets, createId and compose results. Example:
        /// if A has createId B and B has changeIds [C], the models of A, B and C are each
        /// registered once. The itemIds check ends the recursion on repeats.
        /// </summary>
        private void AddModelLoader(ItemData data, int id)
        {
            if (itemIds.Contains(id))
            {
                return;
            }

            if (data == null)
            {
                data = model.GetItemData(id, true);
            }

            itemIds.Add(data.id);
            // Items sharing a model name share a single loader.
            if (!modelLoaderDic.ContainsKey(data.model))
            {
                string path = PathConst.MODEL + data.model;
                ResourceLoader loader = new ResourceLoader(path, data.model + ".prefab", true);
                loader.Bind(LoadEvent.LOAD_COMPLETE, OnModelLoadComplete);
                modelLoaderDic.Add(data.model, loader);
            }

            if (data.fatId != 0)
            {
                AddModelLoader(null, data.fatId);
            }

            if (data.changeIds != null)
            {
                for (int i = 0; i < data.changeIds.Length; i++)
                {
                    AddModelLoader(null, data.changeIds[i]);
                }
            }

            // Duplicate click-effect paths are added only once.
            if (!string.IsNullOrEmpty(data.clickEfc) && !preLoadRess.Contains(PathConst.EFFECT + data.clickEfc))
            {
                preLoadRess.Add(PathConst.EFFECT + data.clickEfc);
            }

            if (data.hadClickEvt && data.clickEvts != null)
            {
                for (int i = 0; i < data.clickEvts.Count; i++)
                {
                    EventData eventData = data.clickEvts[i];
                    // Click events of type 1 with subType 1 or 2 spawn param_1, and subType 3
                    // spawns the first entry of param_2. All of these models must be preloaded for
                    // CreateItem to succeed later.
                    if (eventData.type == 1)
                    {
                        if (eventData.subType == GameConst.CLICK_EVT_CHANGE || eventData.subType == GameConst.CLICK_EVT_CHANGE_OTHER)
                        {
                            AddModelLoader(null, eventData.param_1);
                        }
                        else if (eventData.subType == GameConst.CLICK_EVT_CREATE)
                        {
                            AddModelLoader(null, eventData.param_2[0]);
                        }
                    }
                }
            }

            if (data.createId != 0)
            {
                AddModelLoader(null, data.createId);
            }

            // Compose results (id3) for this id are preloaded so a combined item can be created
            // later.
            List<ComposeData> list =  model.GetComposeData(data.id);
            for (int i = 0; i < list.Count; i++)
            {
                AddModelLoader(null, list[i].id3);
            }
        }

        /// <summary>
        /// Completes the model phase when the counter reaches zero or below.
        /// </summary>
        private void OnModelLoadComplete(BaseEvent evt)
        {
            needLoadResNum--;
            if (needLoadResNum <= 0)
            {
                LoadResources();
            }
        }

        /// <summary>
        /// Appends a fixed set of effect paths after the click effects gathered by AddModelLoader,
        /// then sets the counter to the full count before starting any load.
        /// </summary>
        private void LoadResources()
        {
            preLoadRess.Add(PathConst.EFFECT + "efc_explode_1");
            preLoadRess.Add(PathConst.EFFECT + "efc_explode_2");
            preLoadRess.Add(PathConst.EFFECT + "efc_explode_3");
            preLoadRess.Add(PathConst.EFFECT + "efc_explode_4");
            preLoadRess.Add(PathConst.EFFECT + "efc_fire_1");
            preLoadRess.Add(PathConst.EFFECT + "efc_fire_2");
            preLoadRess.Add(PathConst.EFFECT + "efc_fire_3");
            preLoadRess.Add(PathConst.EFFECT + "efc_smoke_1");
            preLoadRess.Add(PathConst.EFFECT + "efc_smoke_2");
            preLoadRess.Add(PathConst.EFFECT + "efc_smoke_3");
            preLoadRess.Add(PathConst.EFFECT + "efc_rain");
            preLoadRess.Add(PathConst.EFFECT + "efc_thunder");
            preLoadRess.Add(PathConst.EFFECT + "efc_blink_1");
            preLoadRess.Add(PathConst.EFFECT + "efc_blink_2");
            preLoadRess.Add(PathConst.EFFECT + "efc_blink_3");
            preLoadRess.Add(PathConst.EFFECT + "efc_blink_4");

            needLoadResNum = preLoadRess.Count;
            for (int i = 0; i < preLoadRess.Count; i++)
            {
                // The asset name is the last path segment plus ".prefab": for EFFECT + "efc_rain"
                // it is "efc_rain.prefab"; with no "/" in the path LastIndexOf gives -1 and the
                // whole string is used.
                ResourceLoader loader = new ResourceLoader(preLoadRess[i], preLoadRess[i].Substring(preLoadRess[i].LastIndexOf("/") + 1) + ".prefab", true);
                loader.Bind(LoadEvent.LOAD_COMPLETE, OnResLoadComplete);
                loader.Load();
            }
        }

        /// <summary>
        /// Each effect prefab is registered as a pool under its path, which is the key later Spawn
        /// calls use, and its loader is destroyed right away. The last completion finishes scene
        /// setup.
        /// </summary>
        private void OnResLoadComplete(BaseEvent evt)
        {
            needLoadResNum--;

            ResourceLoader loader = evt.sender as ResourceLoader;
            Singleton<GamePoolManager>.Instance.InitPrefabPool(loader.path, ((GameObject)loader.resource).transform, 1, 30, 1, 10);
            loader.Destroy();

            if (needLoadResNum <= 0)
            {
                // Items must exist before the camera is placed and before the controller and map
                // events are told the scene is ready.
                InitItems();
                if (Singleton<SaveManager>.Instance.isSetCameraPosition)
                {
                    // Restores the camera x saved by SaveMapArchive; otherwise a fixed start
                    // position is used.
                    cameraManager.SetPositionX(Singleton<SaveManager>.Instance.cameraPosition);
                }
                else
                {
                    cameraManager.SetPositionX(57.54f);
                }
                Singleton<AssetBundleManager>.Instance.ClearAssets(false);
                clr.SceneInitComplete();
                map.StartEvents();
            }
        }

        /// <summary>
        /// Two passes: the first instantiates every archive entry with isGameInit true, so
        /// re-storing an existing index logs nothing; the second links parents to children and
        /// spawns missing created children, which needs every item to exist first.
        /// </summary>
        private void InitItems()
        {
            animals.Clear();
            items.Clear();
            for (int i = 0; i < model.itemArchiveData.Count; i++)
            {
                InitItem(model.itemArchiveData[i], false, true);
            }

            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.childIndexs.Count > 0)
                {
                    for (int j = 0; j < item.childIndexs.Count; j++)
                    {
                        BaseItem child = GetItem(item.childIndexs[j]);
                        // Offsets are parent minus child position, the same relation
                        // UpdateMapArchivePosition reverses.
                        item.AddChildItem(child, item.transform.position.x - child.transform.position.x, item.transform.position.y - child.transform.position.y, true);
                    }
                }

                // An item with a createId but no recorded created child gets one now, for example
                // on a fresh map with no saved children.
                if (item.data.createId > 0 && item.createIndexs.Count <= 0)
                {
                    CreateChild(item, item.archiveData.layer);
                }

                item.InitRelativeItemsPosition();
                item.ResetAngle();
                item.ResetColor();
            }

            // The light level follows the sun or moon found while creating items: 0.7 for the sun,
            // 0.2 for the moon.
            if (sunMoon != null)
            {
                if (sunMoon.data.type == ItemTypeConst.SUN)
                {
                    SetSunMoonEnvironment(true);
                    clr.ChangeLight(0.7f);
                }
                else if (sunMoon.data.type == ItemTypeConst.MOON)
                {
                    SetSunMoonEnvironment(false);
                    clr.ChangeLight(0.2f);
                }
            }
        }

        /// <summary>
        /// The child starts at the parent's position with zero offset; its index goes into
        /// createIndexs so RemoveItem can spawn a replacement when it is removed.
        /// </summary>
        public void CreateChild(BaseItem item, int layer)
        {
            BaseItem child = CreateItem(item.data.createId, item.transform.position, -1, null, layer);
            item.AddChildItem(child, 0, 0, true);
            item.createIndexs.Add(child.itemIndex);
        }

        /// <summary>
        /// Returns null when the id has no data or its model was not preloaded. The default index
        /// -1 makes InitItem generate a new one, and the default layer -1 matches no layer in
        /// SetItemParent.
        /// </summary>
        public BaseItem CreateItem(int id, Vector2 pos, int index = -1, GameObject go = null, int layer = -1)
        {
            ItemData data = model.GetItemData(id, true);
            if (data != null)
            {
                if (modelLoaderDic.ContainsKey(data.model))
                {
                    ItemArchiveData itemArchiveData = model.NewItemArchiveData(data, index, pos.x, pos.y, data.scaleX, layer, data.skin, data.anim,
                    new List<int>(), new List<int>(), 255, 255, 255);
                    return DynamicInitItem(itemArchiveData, go);
                }
                else
                {
                    Trace.LogError("模型" + data.model + "未预加载");
                }
            }
            return null;
        }

        /// <summary>
        /// isGameInit is false, so AddMapArchive logs an error if the index is already in the
        /// archive.
        /// </summary>
        private BaseItem DynamicInitItem(ItemArchiveData data, GameObject go = null)
        {
            return InitItem(data, false, false, go);
        }

        /// <summary>
        /// The pooled rain effect is detached, its emitter radius set to the camera's wSize,
        /// rotated 180 degrees about X, and returned to the pool after 5 seconds.
        /// </summary>
        public void PlayRainEfc(Vector2 point)
        {
            Transform rainEfc = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + "efc_rain");
            ParticleSystem system = rainEfc.GetComponent<ParticleSystem>();
            ParticleSystem.ShapeModule shapeModule = system.shape;
            shapeModule.radius = cameraManager.wSize;
            rainEfc.SetParent(null);
            rainEfc.position = point;
            rainEfc.localRotation = Quaternion.Euler(180f, 0, 0);
            Singleton<GamePoolManager>.Instance.Despawn(rainEfc, 5f);
        }

        /// <summary>
        /// Pooled objects keep components between spawns, so ThunderBehaviour is only added when
        /// missing; the effect goes back to the pool after 0.5 seconds.
        /// </summary>
        public void PlayThunderEfc(Vector2 point)
        {
            Transform thunderEfc = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + "efc_thunder");
            thunderEfc.SetParent(null);
            thunderEfc.position = point;

            Singleton<AudioManager>.Instance.PlaySound("sound_thunder");
            ThunderBehaviour behaviour = thunderEfc.GetComponent<ThunderBehaviour>();
            if (behaviour == null)
            {
                behaviour = thunderEfc.gameObject.AddComponent<ThunderBehaviour>();
            }
            thunderEfc.gameObject.layer = LayerConst.THUNDER;

            Singleton<GamePoolManager>.Instance.Despawn(thunderEfc, 0.5f);
        }

        /// <summary>
        /// Builds one live item from archive data and registers it everywhere. The model must be
        /// loaded; a negative index gets a generated one. When go is given, that object is reused
        /// instead of instantiating the loaded prefab. After the component is chosen and set up,
        /// any existing item with the same index is removed, the archive entry is stored, and the
        /// animal cap is enforced.
        /// </summary>
        private BaseItem InitItem(ItemArchiveData archiveData, bool isChange, bool isGameInit = false, GameObject go = null)
        {
            ItemData data = archiveData.data;

            if (!modelLoaderDic.ContainsKey(data.model))
            {
                Trace.LogError("不存在该模型 " + data.id + " " + data.model);
                return null;
            }

            if (archiveData.index < 0)
            {
                archiveData.index = GenerateItemIndex();
            }

            // A change keeps the scaleX stored for that index, so a replaced item keeps its
            // facing.
            if (isChange)
            {
                ItemArchiveData originalData = model.GetItemArchiveData(archiveData.index);
                if (originalData != null)
                {
                    archiveData.scaleX = originalData.scaleX;
                }
                else
                {
                    Trace.LogError("不存在原来的数据" + archiveData.index);
                }
            }

            BaseItem script = null;

            Transform trans;
            if (go == null)
            {
                trans = ((GameObject)UnityEngine.Object.Instantiate(modelLoaderDic[data.model].resource)).transform;
            }
            else
            {
                script = go.GetComponent<BaseItem>();
                if (script != null)
                {
                    // Destroy is deferred to the end of the frame, so the old component still
                    // exists while the new one is added below.
                    UnityEngine.Object.Destroy(script);
                }
                trans = go.transform;
            }
            // Names take the form model.id.index; for model m, id 5 and index 7 the name is
            // "m.5.7".
            trans.name = data.model + "." + data.id + "." + archiveData.index;

            if (data.canDrag)
            {
                Rigidbody2D rb = trans.gameObject.AddComponent<Rigidbody2D>();
                rb.bodyType = RigidbodyType2D.Kinematic;
            }

            // scriptType picks the component class, and any unmatched type falls back to BaseItem.
            if (data.scriptType == ItemScriptTypeConst.SPINE)
            {
                script = trans.gameObject.AddComponent<SpineItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.SPRITE)
            {
                script = trans.gameObject.AddComponent<SpriteItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.SUN_MOON)
            {
                script = trans.gameObject.AddComponent<SunMoonItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.BEE)
            {
                script = trans.gameObject.AddComponent<BeeItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.CLOUD)
            {
                script = trans.gameObject.AddComponent<CloudItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.TREE)
            {
                script = trans.gameObject.AddComponent<TreeItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.ANIMAL)
            {
                script = trans.gameObject.AddComponent<AnimalItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.STAR)
            {
                script = trans.gameObject.AddComponent<StarItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.BONFIRE)
            {
                script = trans.gameObject.AddComponent<BonfireItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.TORCH)
            {
                script = trans.gameObject.AddComponent<TorchItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.MEAT)
            {
                script = trans.gameObject.AddComponent<MeatItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.TREE_HOLE)
            {
                script = trans.gameObject.AddComponent<TreeHoleItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.WOOD)
            {
                script = trans.gameObject.AddComponent<WoodItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.MOUNTAIN_ROCK)
            {
                script = trans.gameObject.AddComponent<MountainRockItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.ICE)
            {
                script = trans.gameObject.AddComponent<IceItem>();
            }
            else if (data.scriptType == ItemScriptTypeConst.BIRD_NEST)
            {
                script = trans.gameObject.AddComponent<BirdNestItem>();
            }
            else
            {
                script = trans.gameObject.AddComponent<BaseItem>();
            }
            script.Init(archiveData);

            SetItemParent(script);
            trans.gameObject.layer = LayerConst.ITEM;
            script.SetScale(new Vector3(data.scale, data.scale, data.scale));
            script.SetPosition(archiveData.x, archiveData.y, archiveData.y, false);

            // Only one sun-or-moon and one star are tracked, so a later one replaces the earlier
            // reference; every bonfire is kept.
            if (data.scriptType == ItemScriptTypeConst.SUN_MOON)
            {
                sunMoon = (SunMoonItem)script;
                sunMoon.InitBorder(map.distLayerWidth);
            }
            else if (data.scriptType == ItemScriptTypeConst.STAR)
            {
                star = (StarItem)script;
            }
            else if (data.scriptType == ItemScriptTypeConst.BONFIRE)
            {
                bonfires.Add((BonfireItem)script);
            }

            // Runs before items.Add, so only a previous item with this index can match. On a
            // change this is how the old item is replaced; otherwise a match is logged as a
            // duplicate. The old item's archive entry is removed here and the new one added right
            // after.
            if (RemoveItem(script.itemIndex, isChange) && !isChange)
            {
                Trace.LogWarning("出现了重复索引的物件" + script.itemIndex);
            }
            AddMapArchive(archiveData, isChange, isGameInit);
            items.Add(script);
            CheckAnimalAmount(script);

            return script;
        }

        /// <summary>
        /// Caps live animals at 28: adding the 29th removes the animal with the smallest itemIndex.
        /// Because GenerateItemIndex normally returns the largest index plus one, the newest animal
        /// is never picked. Removal uses isChange false, so a creator may spawn a replacement.
        /// </summary>
        private void CheckAnimalAmount(BaseItem script)
        {
            if (script.data.scriptType == ItemScriptTypeConst.ANIMAL)
            {
                this.animals.Add(script);
                if (animals.Count > 28)
                {
                    int minIndex = int.MaxValue;
                    BaseItem remove = null;
                    for (int i = 0; i < animals.Count; i++)
                    {
                        BaseItem item = animals[i];
                        if (item.itemIndex < minIndex)
                        {
                            minIndex = item.itemIndex;
                            remove = item;
                        }
                    }
                    if (remove != null)
                    {
                        RemoveItem(remove.itemIndex, false);
                    }
                }
            }
        }

        /// <summary>
        /// Layer values other than the three known ones, such as -1, leave the parent unchanged.
        /// </summary>
        public void SetItemParent(BaseItem item)
        {
            if (item.archiveData.layer == GameConst.LAYER_SCENE)
            {
                item.transform.SetParent(map.sceneLayerItem);
            }
            else if (item.archiveData.layer == GameConst.LAYER_FORE)
            {
                item.transform.SetParent(map.foreLayerItem);
            }
            else if (item.archiveData.layer == GameConst.LAYER_DIST)
            {
                item.transform.SetParent(map.distLayerItem);
            }
        }


        /// <summary>
        /// Forwards to each item's StateLateUpdate.
        /// </summary>
        public void LateUpdate()
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].StateLateUpdate();
                }
            }
        }

        /// <summary>
        /// Music state is 1 only when a sun-or-moon item exists and is not the sun, otherwise 0,
        /// along with the camera x.
        /// </summary>
        public void UpdateSceneMusic()
        {
            if (audioManager != null)
            {
                if (sunMoon == null)
                {
                    audioManager.UpdateSceneMusic(cameraManager.GetCameraPosition().x, 0);
                }
                else
                {
                    if (sunMoon.data.type == ItemTypeConst.SUN)
                    {
                        audioManager.UpdateSceneMusic(cameraManager.GetCameraPosition().x, 0);
                    }
                    else
                    {
                        audioManager.UpdateSceneMusic(cameraManager.GetCameraPosition().x, 1);
                    }
                }
            }
        }

        public void UpdateSunMoonPosition(float percent)
        {
            if (sunMoon != null)
            {
                sunMoon.UpdatePositionX(percent);
            }
        }

        /// <summary>
        /// Runs map effects and item updates, then chooses blinks and sets the fire and rain loop
        /// volumes.
        /// </summary>
        public void Update()
        {
            if (map != null)
            {
                map.UpdateEffects();
            }

            if (items != null)
            {
                blinkTime -= Time.deltaTime;
                blinkIds.Clear();
                for (int i = 0; i < items.Count; i++)
                {
                    tempItem = items[i];
                    tempItem.StateUpdate();
                    // Animals qualify only once blinkTime has gone negative and they are within
                    // the camera with margin 1, so all blinks wait for an animal to be on screen.
                    if (blinkTime < 0 && tempItem.data.scriptType == ItemScriptTypeConst.ANIMAL && cameraManager.InCamera(tempItem.transform.position, 1f))
                    {
                        blinkIds.Add(i);
                    }
                }
                if (blinkIds.Count > 0)
                {
                    ((AnimalItem)items[blinkIds[UnityEngine.Random.Range(0, blinkIds.Count)]]).Blink();
                    // The next blink waits a random 3 to 5 seconds.
                    blinkTime = UnityEngine.Random.Range(3f, 5f);
                }
            }

            if (fireAudioPlayer != null)
            {
                isFireItemInCamera = false;
                for (int i = 0; i < fireItems.Count; i++)
                {
                    // The loop keeps playing while muted; only its volume changes, between 1 when
                    // any fire is within margin 3 of the camera and 0 otherwise.
                    if (cameraManager.InCamera(fireItems[i].position, 3f))
                    {
                        isFireItemInCamera = true;
                        break;
                    }
                }

                if (isFireItemInCamera)
                {
                    fireAudioPlayer.source.volume = 1f;
                }
                else
                {
                    fireAudioPlayer.source.volume = 0;
                }
            }

            if (rainAudioPlayer != null)
            {
                isRainItemInCamera = false;
                for (int i = 0; i < rainItems.Count; i++)
                {
                    // Same volume rule for the rain loop.
                    if (cameraManager.InCamera(rainItems[i].position, 3f))
                    {
                        isRainItemInCamera = true;
                        break;
                    }
                }

                if (isRainItemInCamera)
                {
                    rainAudioPlayer.source.volume = 1f;
                }
                else
                {
                    rainAudioPlayer.source.volume = 0;
                }
            }
        }

        /// <summary>
        /// Returns the largest live index plus one, for example {0, 3, 5} gives 6, and an empty
        /// scene gives 1. Only when the largest index is int.MaxValue, where adding one would wrap
        /// to a negative value, does it search upward from 0 for the first unused index, for
        /// example {0, 1, int.MaxValue} gives 2.
        /// </summary>
        public int GenerateItemIndex()
        {
            int maxIndex = 0;
            int index = 0;
            for (int i = 0; i < items.Count; i++)
            {
                index = items[i].itemIndex;
                if (index > maxIndex)
                {
                    maxIndex = index;
                }
            }

            if (maxIndex == int.MaxValue)
            {
                List<int> indexs = new List<int>();
                for (int i = 0; i < items.Count; i++)
                {
                    indexs.Add(items[i].itemIndex); ;
                }
                if (indexs.Count - 1 != maxIndex)
                {
                    for (int i = 0; i < maxIndex; i++)
                    {
                        if (!indexs.Contains(i))
                        {
                            index = i;
                            break;
                        }
                    }
                }
                else
                {
                    index = indexs.Count;
                }
                return index;
            }

            maxIndex++;
            return maxIndex;
        }

        public Map GetMap()
        {
            return map;
        }

        public Wheel GetWheel()
        {
            return wheel;
        }

        public void ShakeWheelTree()
        {
            if (wheel != null)
            {
                wheel.ShakeTree();
            }
        }

        /// <summary>
        /// Writes nothing while the archive is empty; the camera x stored here is the one restored
        /// at scene start.
        /// </summary>
        public void SaveMapArchive()
        {
            if (model.itemArchiveData.Count > 0)
            {
                Singleton<SaveManager>.Instance.SetMapArchive(model.PackageArchiveData());
                Singleton<SaveManager>.Instance.cameraPosition = cameraManager.cameraTrans.position.x;
            }
        }

        /// <summary>
        /// Copies an item's position into its archive entry and recurses into its children. With
        /// isMove, the move target is used instead of the current transform, and each child's
        /// target is derived from the parent's. Example: parent target x 10 and parentRelX 2 gives
        /// 8 when the child's parentScaleX matches the parent's scaleX, and 12 when the parent has
        /// flipped.
        /// </summary>
        public void UpdateMapArchivePosition(BaseItem item, bool isMove)
        {
            ItemArchiveData itemArchiveData = item.archiveData;
            if (isMove)
            {
                itemArchiveData.x = item.moveEndPoint.x;
                itemArchiveData.y = item.moveEndPoint.y;
            }
            else
            {
                itemArchiveData.x = item.transform.position.x;
                itemArchiveData.y = item.transform.position.y;
            }

            for (int i = 0; i < item.childItems.Count; i++)
            {
                BaseItem child = item.childItems[i];
                if(isMove)
                {
                    if(child.parentScaleX == itemArchiveData.scaleX)
                    {
                        child.moveEndPoint.x = item.moveEndPoint.x - child.parentRelX;
                    }
                    else
                    {
                        child.moveEndPoint.x = item.moveEndPoint.x + child.parentRelX;
                    }
                    child.moveEndPoint.y = item.moveEndPoint.y - child.parentRelY;
                }
                UpdateMapArchivePosition(child, isMove);
            }
        }

        /// <summary>
        /// Replaces the entry with the same index or appends a new one, so each index has at most
        /// one entry; a collision is logged only for dynamic additions that are not changes.
        /// </summary>
        public void AddMapArchive(ItemArchiveData archiveData, bool isChange, bool isGameInit)
        {
            for (int i = 0; i < model.itemArchiveData.Count; i++)
            {
                if (model.itemArchiveData[i].index == archiveData.index)
                {
                    model.itemArchiveData[i] = archiveData;
                    if (!isGameInit && !isChange)
                    {
                        Trace.LogError("添加了已存在的物件：index" + archiveData.index);
                    }
                    return;
                }
            }

            model.itemArchiveData.Add(archiveData);
        }

        /// <summary>
        /// Removes the first entry with the item's index and logs an error if none exists.
        /// </summary>
        public void RemoveMapArchive(BaseItem item)
        {
            for (int i = 0; i < model.itemArchiveData.Count; i++)
            {
                ItemArchiveData archiveData = model.itemArchiveData[i];
                if (archiveData.index == item.itemIndex)
                {
                    model.itemArchiveData.RemoveAt(i);
                    return;
                }
            }

            Trace.LogError("无法找到该物件：index " + item.itemIndex);
        }

        /// <summary>
        /// Returns null when no live item has this index.
        /// </summary>
        public BaseItem GetItem(int itemIndex)
        {
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.itemIndex == itemIndex)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The local list shadows the field, hence the explicit this.items; callers get a new list,
        /// so changing the scene while iterating it is possible.
        /// </summary>
        public List<BaseItem> GetItemById(int itemId)
        {
            List<BaseItem> items = new List<BaseItem>();
            for (int i = 0; i < this.items.Count; i++)
            {
                BaseItem item = this.items[i];
                if (item.data.id == itemId)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        public List<BaseItem> GetItemByType(int type)
        {
            List<BaseItem> items = new List<BaseItem>();
            for (int i = 0; i < this.items.Count; i++)
            {
                BaseItem item = this.items[i];
                if (item.data.type == type)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        public List<BaseItem> GetItemByScriptType(int type)
        {
            List<BaseItem> items = new List<BaseItem>();
            for (int i = 0; i < this.items.Count; i++)
            {
                BaseItem item = this.items[i];
                if (item.data.scriptType == type)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Releases the item's children, detaches it from its parent, and removes it from the
        /// archive, the animal and bonfire lists, and items before destroying its GameObject.
        /// Destroy is deferred, so item.data is still readable afterwards. Returns whether anything
        /// matched.
        /// </summary>
        public bool RemoveItem(int itemIndex, bool isChange)
        {
            bool result = false;
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.itemIndex == itemIndex)
                {
                    item.ReleaseChilds();
                    if (item.parentItem != null)
                    {
                        item.parentItem.RemoveChildItem(item);
                    }
                    RemoveMapArchive(item);
                    animals.Remove(item);
                    bonfires.Remove(item as BonfireItem);
                    items.RemoveAt(i);
                    UnityEngine.Object.Destroy(item.gameObject);
                    result = true;

                    // When an item of data.type 12 is removed: if none remain, every bone drops;
                    // if exactly one remains, it is removed too, and that recursive call then
                    // finds none and drops the bones.
                    if (item.data.type == 12)
                    {
                        List<BaseItem> treeHoles = GetItemByType(12);
                        if (treeHoles.Count <= 0)
                        {
                            DropAllBones();
                        }
                        else if (treeHoles.Count == 1)
                        {
                            RemoveItem(treeHoles[0].itemIndex, false);
                        }
                    }
                    break;
                }
            }

            // Outside a change, any creator that listed this index forgets it and, if it still has
            // a createId, spawns a new child through CreateChild(10f).
            if (result && !isChange)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    BaseItem item = items[i];

                    for (int j = 0; j < item.createIndexs.Count; j++)
                    {
                        if (item.createIndexs[j] == itemIndex)
                        {
                            item.createIndexs.RemoveAt(j);
                            if (item.data.createId != 0)
                            {
                                item.CreateChild(10f);
                            }
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public void ChangeItemByIndex(int index, int id)
        {
            BaseItem item = GetItem(index);
            if (item != null)
            {
                ChangeItem(item, id);
            }
        }

        /// <summary>
        /// Changes every live item with itemId; the list is a copy, so replacements made by
        /// ChangeItem do not disturb the loop.
        /// </summary>
        public void ChangeItem(int itemId, int changeItemId)
        {
            List<BaseItem> items = GetItemById(itemId);
            for (int i = 0; i < items.Count; i++)
            {
                ChangeItem(items[i], changeItemId);
            }
        }

        public void UnlockPuzzles()
        {
            if (wheel != null)
            {
                wheel.UnlockAllItem();
            }
        }

        /// <summary>
        /// Drops every bone, but plays the fall sound once and only if at least one bone was
        /// attached to a parent.
        /// </summary>
        public void DropAllBones()
        {
            List<BaseItem> bones = GetItemByType(ItemTypeConst.BONE);
            bool hasBone = false;
            for (int i = 0; i < bones.Count; i++)
            {
                if (!hasBone && bones[i].parentItem != null)
                {
                    hasBone = true;
                }
                bones[i].DropItem();
            }

            if (hasBone)
            {
                Singleton<AudioManager>.Instance.PlaySound("sound_bone_fall");
            }
        }

        /// <summary>
        /// Counts as full when every bone's parent has a createId equal to that bone's id; with no
        /// bones at all the loop never runs, so the full sound and effect play.
        /// </summary>
        public void CheckBonePutBack()
        {
            List<BaseItem> bones = GetItemByType(ItemTypeConst.BONE);
            bool isFull = true;
            for (int i = 0; i < bones.Count; i++)
            {
                if (bones[i].parentItem == null || bones[i].parentItem.data.createId != bones[i].data.id)
                {
                    isFull = false;
                    break;
                }
            }

            if(isFull)
            {
                Singleton<AudioManager>.Instance.PlaySound("sound_bone_put_back_all");
                Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_4", new Vector3(116, 5.7f, 0), 3f);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlaySound("sound_bone_put_back");
            }
        }

        /// <summary>
        /// The sun sets tree background 0; the moon sets tree background 1 and also prepares and
        /// shows the stars.
        /// </summary>
        public void SetSunMoonEnvironment(bool isSun)
        {
            if (isSun)
            {
                if (wheel != null)
                {
                    wheel.SetTreeBackground(0);
                }
            }
            else
            {
                if (wheel != null)
                {
                    wheel.SetTreeBackground(1);
                }
                InitStars();
            }
        }

        /// <summary>
        /// Looks the firefly object up by a relative path under the scene layer and does nothing if
        /// it is not found.
        /// </summary>
        private void SetFireflyVisible(bool val)
        {
            if (map != null && map.sceneLayer != null)
            {
                Transform trans = map.sceneLayer.Find("Texture/Firefly");
                if (trans != null)
                {
                    trans.gameObject.SetActive(val);
                }
            }
        }

        /// <summary>
        /// Sends the same lightness to every tracked bonfire.
        /// </summary>
        public void SetFireLightness(float val)
        {
            for (int i = 0; i < bonfires.Count; i++)
            {
                bonfires[i].SetLightness(val);
            }
        }

        public void InitStars()
        {
            if (star != null)
            {
                star.InitStars();
                SetStarVisible(true);
            }
        }

        public void SetStarVisible(bool val)
        {
            if (star != null)
            {
                if (val)
                {
                    star.SetStarVisible(true);
                }
                else
                {
                    star.SetStarVisible(false);
                }
            }
        }

        public void SetStarAlpha(float val)
        {
            if (star != null)
            {
                star.SetStarAlpha(val);
            }
        }

        public void SetSkyColor(float val)
        {
            if (map != null)
            {
                map.SetSkyColor(val);
            }
        }

        /// <summary>
        /// When the new id uses the same model, the item is updated in place: a sun or moon only
        /// swaps its data, a sprite plays the new animation, and other items also change skin. When
        /// the model differs, a new item is built at the current position with the same index,
        /// layer, colour, createIndexs and childIndexs, and InitItem replaces the old one, so
        /// callers must use the returned item.
        /// </summary>
        public BaseItem ChangeItem(BaseItem item, int changeItemId)
        {
            ItemData data = model.GetItemData(changeItemId, true);
            if (item.data.model.Equals(data.model))
            {
                if (item.data.type != ItemTypeConst.MOON && item.data.type != ItemTypeConst.SUN)
                {
                    if (item.data.scriptType == ItemScriptTypeConst.SPRITE)
                    {
                        item.PlayAnimation(data.anim);
                    }
                    else
                    {
                        item.SetSkin(data.skin);
                        item.PlayAnimation(data.anim, true);
                    }
                }
                item.data = data;
                return item;
            }
            else
            {
                ItemArchiveData itemArchiveData = model.NewItemArchiveData(data, item.itemIndex, item.transform.position.x, item.transform.position.y, item.archiveData.scaleX, item.archiveData.layer, data.skin, data.anim,
                    item.createIndexs, item.childIndexs, item.archiveData.colorR, item.archiveData.colorG, item.archiveData.colorB);
                return InitItem(itemArchiveData, true);
            }
        }

        public void HideOrShowItem(int index, bool val)
        {
            BaseItem item = GetItem(index);
            if (item != null)
            {
                item.SetModelVisible(val);
            }
        }

        /// <summary>
        /// Adds a ShakeBehaviour with time 0.5 and offset 2 only if none exists, so an existing
        /// shake keeps its settings; false removes it.
        /// </summary>
        public void ShakeItem(int index, bool isShake)
        {
            BaseItem item = GetItem(index);
            if (item != null)
            {
                ShakeBehaviour shakeItem = item.gameObject.GetComponent<ShakeBehaviour>();
                if (isShake)
                {
                    if (shakeItem == null)
                    {
                        shakeItem = item.gameObject.AddComponent<ShakeBehaviour>();
                        shakeItem.time = 0.5f;
                        shakeItem.offset = 2f;
                    }
                }
                else
                {
                    if (shakeItem != null)
                    {
                        UnityEngine.Object.Destroy(shakeItem);
                        shakeItem = null;
                    }
                }
            }
        }

        public void SetItemColor(int index, Color val)
        {
            BaseItem item = GetItem(index);
            if (item != null)
            {
                item.SetColor(val);
            }
        }

        public void SetItemScale(int index, Vector2 val)
        {
            BaseItem item = GetItem(index);
            if (item != null)
            {
                item.SetScale(val);
            }
        }

        public void SetItemRotation(int index, Vector3 val)
        {
            BaseItem item = GetItem(index);
            if (item != null)
            {
                item.SetRotation(val);
            }
        }

        /// <summary>
        /// The first burning transform starts the looping fire sound at volume 0, and Update raises
        /// it when a fire is on camera. The audio player is created once and reused; duplicate adds
        /// are ignored, and removing the last transform stops the sound.
        /// </summary>
        public void FireItem(bool isFire, Transform item)
        {
            if (isFire)
            {
                if (!fireItems.Contains(item))
                {
                    fireItems.Add(item);
                }
                if (fireItems.Count == 1)
                {
                    if (fireAudioPlayer == null)
                    {
                        fireAudioPlayer = audioManager.CreateAudioPlayer();
                    }
                    fireAudioPlayer.source.volume = 0f;
                    audioManager.PlayAudio("sound_fire", true, fireAudioPlayer);
                }
            }
            else
            {
                fireItems.Remove(item);
                if (fireItems.Count == 0)
                {
                    audioManager.StopAudio(fireAudioPlayer);
                }
            }
        }

        /// <summary>
        /// Same bookkeeping as FireItem for the rain loop.
        /// </summary>
        public void ShowRain(bool isShow, Transform item)
        {
            if(isShow)
            {
                if (!rainItems.Contains(item))
                {
                    rainItems.Add(item);
                }
                if (rainItems.Count == 1)
                {
                    if (rainAudioPlayer == null)
                    {
                        rainAudioPlayer = audioManager.CreateAudioPlayer();
                    }
                    rainAudioPlayer.source.volume = 0f;
                    audioManager.PlayAudio("sound_rain", true, rainAudioPlayer);
                }
            }
            else
            {
                rainItems.Remove(item);
                if (rainItems.Count == 0)
                {
                    audioManager.StopAudio(rainAudioPlayer);
                }
            }
        }

        /// <summary>
        /// Returns false when no item has this index.
        /// </summary>
        public bool isItemAnim(int index, string animName)
        {
            BaseItem item = GetItem(index);
            if (item != null)
            {
                return item.GetAnimationName().Equals(animName);
            }
            return false;
        }

        public bool isItemExist(int index)
        {
            BaseItem item = GetItem(index);
            if (item != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The audio player references are dropped so Update stops adjusting them. Map and wheel
        /// are cleared and nulled, so the next InitMap builds both again and the wheel reloads,
        /// which also ends a running drag demo. The prefab pools are emptied last.
        /// </summary>
        public void ClearScene()
        {
            fireAudioPlayer = null;
            rainAudioPlayer = null;
            audioManager.Clear();
            if (map != null)
            {
                map.ClearMap();
                map = null;
            }
            if (wheel != null)
            {
                wheel.ClearWheel();
                wheel = null;
            }
            InitData();
            Singleton<GamePoolManager>.Instance.ClearPrefabPool();
        }
    }
}
