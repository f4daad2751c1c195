/*
 * Loads the bundle manifest and the shared font bundle at startup, and tracks loaded bundles for
 * later release. Init runs a coroutine on Client.Instance that reads the manifest, then every
 * commonResources key under assets/font. It fires LOAD_COMPLETE at the end, even after firing
 * LOAD_ERROR for a missing manifest. ClearAssets disposes tracked bundles and forces an
 * unused-asset sweep.
 */
using BasicScript;
using Game.Core.Loader;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Manager
{
    public class AssetBundleManager : Core.Singleton<AssetBundleManager>
    {
        public AssetBundle mainAssetBundle;
        public AssetBundleManifest manifest;
        public Dictionary<string, AssetBundle> commonResources;
        public Dictionary<string, AssetBundleData> loadedResources;

        public Font font;
        //资源加载数量
        public int loadingResNum;
        //上次释放资源时的时间
        private float lastUnloadTime;

        public AssetBundleManager() : base()
        {
            loadedResources = new Dictionary<string, AssetBundleData>();
            commonResources = new Dictionary<string, AssetBundle>();
            // The key is seeded with null; StartLoadFont replaces the value with the loaded
            // bundle.
            commonResources.Add("assets/font/myfont", null);
        }
        public override void Init()
        {
            Client.Instance.StartCoroutine(StartLoadFont());
        }
        private IEnumerator StartLoadFont()
        {
            AssetBundleCreateRequest www = AssetBundle.LoadFromFileAsync(ClientConfig.GetPath("StreamingAssets"));
            yield return www;
            if (www.assetBundle != null)
            {
                mainAssetBundle = www.assetBundle;
                manifest = mainAssetBundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
                // Unload(false) releases the bundle but keeps the manifest object already loaded
                // from it.
                mainAssetBundle.Unload(false);
            }
            else
            {
                Fire(new Core.BaseEvent(Main.Event.LoadEvent.LOAD_ERROR));
            }

            List<string> keys = new List<string>(commonResources.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i].StartsWith("assets/font"))
                {
                    www = AssetBundle.LoadFromFileAsync(ClientConfig.GetPath(keys[i]));
                    yield return www;
                    if (www.assetBundle != null)
                    {
                        font = (Font)www.assetBundle.LoadAsset("myfont.ttf");
                        // The font bundle is kept loaded in commonResources, and ClearAssets does
                        // not touch it.
                        commonResources[keys[i]] = www.assetBundle;
                    }
                    else
                    {
                        Trace.Log("字体资源加载失败");
                    }
                }
            }
            Fire(new Core.BaseEvent(Main.Event.LoadEvent.LOAD_COMPLETE));
        }
        public void ClearAssets(bool isDisposeResources = true)
        {
            loadingResNum = 0;
            if (isDisposeResources)
            {
                // Null values are skipped, and the dictionary is emptied once every entry has been
                // disposed.
                foreach (KeyValuePair<string, AssetBundleData> item in loadedResources)
                {
                    if (item.Value != null)
                        item.Value.Dispose();
                }
                loadedResources.Clear();
            }

            //unload all unused resource
            UnloadUnusedAssets(true);
        }
        public void UnloadUnusedAssets(bool isForce = false)
        {
            // Unforced sweeps run at most once per 5 seconds of game time. With lastUnloadTime at
            // 0, a call at 3 s is skipped and a call at 6 s runs.
            if (isForce || Time.time - lastUnloadTime > 5f)
            {
                lastUnloadTime = Time.time;
                Resources.UnloadUnusedAssets();
            }
        }
    }
}
