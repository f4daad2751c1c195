/*
 * Boots the game from a scene object and then drives it every frame. Start runs Init, which sets
 * the screen sleep timeout and frame rate, takes the manager singletons and starts a chain of
 * one-shot callbacks. The AssetBundleManager's LOAD_COMPLETE leads to ConfigManager.Init, whose
 * "game.parse_config" event creates the SceneController. Until that controller exists, Update and
 * LateUpdate forward nothing to it. Update also drains the queue filled by AddResourceLoader,
 * starting only as many ResourceLoaders as the platform cap minus abManager.loadingResNum allows.
 * Losing focus releases touches and saves the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BasicScript;
using Game.Manager;
using Game.Core;
using Game.Core.Loader;
using Game.Main.Event;
using Game.Main.Controller;

public class Client : MonoBehaviour
{

    /// <summary>
    /// Set in Awake so ResourceLoader and SpriteLoader can reach it to queue loads and host their
    /// coroutines; if several Clients wake, the last one wins.
    /// </summary>
    public static Client Instance = null;

    AssetBundleManager abManager;
    AudioManager audioManager;
    UIManager uiManager;
    EffectManager effectManager;
    ConfigManager configManager;
    CameraManager cameraManager;
    GamePoolManager prefabPoolManager;
    SaveManager saveManager;
    PurchasingManager purchasingManager;

    SceneController sceneClr;

    /// <summary>
    /// Pending loaders in arrival order; Update starts entries from the front, nulls them, then
    /// removes the nulls.
    /// </summary>
    private List<ResourceLoader> loaders=new List<ResourceLoader>();

    void Awake() {
        Instance = this;
    }

    void Start() {
        Init();
    }


    void Init() {

        //接入bugly
        InitBugly();

        //接入admob
        InitAdmob();

        UnityEngine.Screen.sleepTimeout=300;//5分钟整

        
        //设置App的帧速率
        Application.targetFrameRate=60;
        //音频管理器
        audioManager=AudioManager.Instance;
        //注册一个UI管理器 添加UI管理器
        uiManager=UIManager.Instance;
        //特效管理器
        effectManager=EffectManager.Instance;
        //Assetbundle 管理器
        abManager=AssetBundleManager.Instance;
        //相机管理器
        cameraManager=CameraManager.Instance;
        //存档管理器
        saveManager=SaveManager.Instance;
        //游戏对象池管理器
        prefabPoolManager=GamePoolManager.Instance;

        
        //内付购买平台管理器
        if(ClientConfig.PLATFORM==PlatformType.ANDROID_RECHARGE){
            purchasingManager=PurchasingManager.Instance;
        }



        // Bound before Init, so a LOAD_COMPLETE fired during Init itself still reaches
        // OnABManagerInit.
        abManager.Bind(LoadEvent.LOAD_COMPLETE, OnABManagerInit);
        abManager.Init();//初始化 AssetBundle管理器

    }

    void OnABManagerInit(BaseEvent evt) {

      
        // Unbinding first makes each step of the startup chain run once, even if the manager fires
        // the event again.
        abManager.UnBind(LoadEvent.LOAD_COMPLETE, OnABManagerInit);
        //config 管理器 加载配置表
        ConfigManager.Instance.Bind("game.parse_config", OnParseConfig);
        ConfigManager.Instance.Init();

    }

    void OnParseConfig(BaseEvent evt) {

        ConfigManager.Instance.UnBind("game.parse_config", OnParseConfig);

        InitController();

    }

   

    void InitController() {

       sceneClr = new SceneController();//场景控制器
    }

    void LateUpdate()
    {
        if (sceneClr != null) 
            sceneClr.LateUpdate();//刷新场景	
    }

    void Update() {
        if (sceneClr != null) 
            sceneClr.Update();//刷新场景	

        // At the 60 fps target set in Init, this forces a full collection about every 1.5 seconds.
        if (Time.frameCount % 90 == 0) {
            System.GC.Collect();
        }

        if (loaders!=null&&loaders.Count>0) {

			int maxNum;

			// The cap is 3 on ANDROID_RECHARGE and 8 elsewhere, minus loads already in flight;
			// e.g. cap 8 with loadingResNum 5 gives maxNum 3, so loaders[0] to loaders[2] start
			// this frame and the rest wait.
			if(ClientConfig.PLATFORM == PlatformType.ANDROID_RECHARGE){
				maxNum=3-abManager.loadingResNum;
			}else{
				maxNum=8-abManager.loadingResNum;
			}

			bool started = false;

			for(int i=0;i< loaders.Count;i++){
				if( maxNum>i ) {
					started = true;
					if (loaders [i] != null) {
						loaders [i].BeginLoad ();
					}
					// Nulled rather than removed so indices stay valid inside the loop; the
					// backward pass below drops them.
					loaders [i] = null;//添加资源结束
				} else {
					break;
				}
			}


			// Skipped when nothing started, e.g. when loadingResNum already meets the cap and
			// maxNum is zero or negative.
			if (started) {
				for (int i = loaders.Count - 1; i >= 0; i--) {
					if (loaders [i] == null) {
						loaders.RemoveAt (i);
					}
				}
			}
		}


    }

    private void InitAdmob(){
        if( ClientConfig.PLATFORM==PlatformType.ANDROID){
			admob.Admob ad = admob.Admob.Instance();
			ad.initAdmob("YOUR_ADMOB_BANNER_ID","YOUR_ADMOB_INTERSTITIAL_ID");
			ad.setGender(admob.AdmobGender.FEMAIL);
        }
    }

    private void InitBugly(){
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
		BuglyAgent.EnableExceptionHandler();

    }

    private void InitResolution() {

        if (ClientConfig.PLATFORM == PlatformType.ANDROID) {
            
            // Keeps the 960x640 design size on one axis and stretches the other to the screen
            // aspect; e.g. 2340x1080 gives aspect about 2.167 > 1.5, so sw = ceil(640 * 2.167) =
            // 1387 and the result is 1387x640, while 1280x1024 (1.25) gives sh = floor(960 / 1.25)
            // = 768, i.e. 960x768. Screens not larger than 960x640 on both sides are left alone.
            int w = Screen.currentResolution.width;
            int h = Screen.currentResolution.height;
            
            int sw = 960;
            int sh = 640;
            if (w > sw && h > sh) {
                float designAspect = (float)sw / (float)sh;
                float screenAspect = (float)w / (float)h;

                if (designAspect < screenAspect) {
                    sw = Mathf.CeilToInt((float)sh * screenAspect);
                }
                else if (designAspect > screenAspect) {
                    sh = Mathf.FloorToInt((float)sw / screenAspect);
                }

                Screen.SetResolution(sw, sh, true);
            }
        }
    }

    /// <summary>
    /// 添加addResourceLoader加载器
    /// 没添加的直接加载，添加的顺序加载
    /// </summary>
    public void AddResourceLoader(ResourceLoader loader)
    {
		loaders.Add (loader);
    }

    private void OnApplicationFocus(bool focus) {
        // Runs only on focus loss and only once the scene controller exists.
        if (sceneClr != null && !focus) {
            sceneClr.ReleaseAllTouch();
            sceneClr.SaveMapArchive();
        }
    }


}
