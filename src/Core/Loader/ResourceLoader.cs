/*
 * Loads one named asset out of an asset bundle, after loading every bundle the manifest lists as
 * its dependency. Load does not start the work itself: it queues the loader on Client, whose
 * Update calls BeginLoad once a slot under its concurrency cap is free. StartLoadResource then
 * runs as a coroutine hosted by Client. Bundles live in AssetBundleManager.loadedResources, keyed
 * by resolved path and reference-counted by quoteNum. Each loader adds an entry with count 1 or
 * increments an existing one, decrements when done, and unloads and removes the entry at zero.
 * Listeners read resource on LOAD_COMPLETE; LOAD_ERROR follows a failure.
 */
using System;
using UnityEngine;
using System.Collections;
using Game.Manager;
using Game.Main.Event;

namespace Game.Core.Loader
{
    /// <summary>
    /// 资源加载器
    /// </summary>
    public class ResourceLoader : EventObject
    {
        /// <summary>
        /// 资源路径
        /// </summary>
        public string path;
        /// <summary>
        /// 加载卸载后资源名
        /// </summary>
        public string resourceName;
        /// <summary>
        /// 资源
        /// </summary>
        public UnityEngine.Object resource;
        /// <summary>
        /// 加载卸载后请求参数
        /// </summary>
        public object parameters;
        
        /// <summary>
        /// 是否保留sprite用于重用 不加载
        /// </summary>
        private bool dontDestroySprite=false;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <param name="resourceName">加载后的资源名</param>
        public ResourceLoader(string path,string resourceName,bool dontDestroySprite=false) {
            // Both values are lowercased, so a null path or name throws here.
            this.path = path.ToLower();
            this.resourceName = resourceName.ToLower();
            this.dontDestroySprite =  dontDestroySprite;
        }
        /// <summary>
        /// 加载
        /// </summary>
        public void Load() {

            if (path != null)
            {
                // A loader whose resource is already set fires LOAD_COMPLETE at once, without
                // being queued.
                if (resource == null)
                {
                	//加入加载序列 BeginLoad开始
                    Client.Instance.AddResourceLoader(this);
				
                }
                else
                    Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
            }
            else {
                Fire(new BaseEvent(LoadEvent.LOAD_ERROR));
            }
        }
        /// <summary>
        /// assetbundle
        /// </summary>
        public void BeginLoad() {
			// The loader is not a MonoBehaviour, so Client hosts the coroutine.
			Client.Instance.StartCoroutine(StartLoadResource());
		}

        IEnumerator StartLoadResource()
        {
            AssetBundleManager abManager = AssetBundleManager.Instance;
            // This runs inside BeginLoad, because a coroutine executes up to its first yield
            // immediately; Client.Update subtracts this count from its cap.
            abManager.loadingResNum++;
            
            string url;
            AssetBundleData abData;

            AssetBundleManifest manifest = abManager.manifest;

            // Covers direct and indirect dependencies by manifest name; index i of wwws mirrors
            // dependencies[i].
            string[] dependencies = manifest.GetAllDependencies(path);//得到依赖的该资源的AB包，提前将其存入AssetBundleRequestData[] wwws
            AssetBundleRequestData[] wwws = new AssetBundleRequestData[dependencies.Length];
            for (int i = 0; i < dependencies.Length; i++)
            {
                url = dependencies[i];//AB包Assets/Sprite/Game/FarmObj/bordersofice.ab

                /*------------过滤公用AssetBundle------------*/

                if (abManager.commonResources.ContainsKey(url))
                    continue;

                // Common bundles are matched by manifest name and skipped, leaving wwws[i] null,
                // so no reference is taken or later released for them.
                url = BasicScript.ClientConfig.GetPath(url);

                if (!abManager.loadedResources.ContainsKey(url))//如果已加载资源里面，没有这个AB包资源
                {
                    // The first requester creates the entry with count 1 and waits on its
                    // AssetBundleCreateRequest.
                    abManager.loadedResources.Add(url, new AssetBundleData(AssetBundle.LoadFromFileAsync(url), 1));
                    abData = abManager.loadedResources[url];
                    yield return abData.www;//等待依赖资源加载好
                }
                else
                {
                    abData = abManager.loadedResources[url];
                    // Later requesters take a reference first, then poll every 0.02 s until the
                    // first requester's request finishes.
                    abData.quoteNum++;
                    while (abData.www != null && !abData.www.isDone)
                        yield return new WaitForSeconds(0.02f);
                }

                // Every dependency is recorded in wwws, so a failed one is released below too and
                // a later load tries it again.
                if (abData.www != null && abData.www.assetBundle != null)
                {
                    // Copied into abData so its Dispose can unload the bundle.
                    abData.assetBundle = abData.www.assetBundle;//数据结构和依赖的AB包映射


                    // With dontDestroySprite, dependencies whose url contains assets/sprite/ are
                    // marked to be kept: the release loop still decrements them but never unloads
                    // or removes them.
                    if (dontDestroySprite && url.Contains("assets/sprite/"))
                    {
                        wwws[i] = new AssetBundleRequestData(abData.www, url, true);
                        continue;
                    }


                    // 保存需要卸载的依赖资源
                    wwws[i] = new AssetBundleRequestData(abData.www, url, false);
                }
                else
                {
                    Trace.LogWarning("依赖资源加载失败：" + url);
                    wwws[i] = new AssetBundleRequestData(abData.www, url, false);
                }
            }

            //加载自身资源----------
            url = BasicScript.ClientConfig.GetPath(path);

            if (!abManager.loadedResources.ContainsKey(url))
            {
                abManager.loadedResources.Add(url, new AssetBundleData(AssetBundle.LoadFromFileAsync(url), 1));
                abData = abManager.loadedResources[url];

                yield return abData.www;

            }
            else
            {
                abData = abManager.loadedResources[url];
                abData.quoteNum++;

                // Polls every 0.05 s while another loader's request for the same bundle finishes.
                while (!abData.www.isDone)
                    yield return new WaitForSeconds(0.05f);
            }


            // Set on either failure path; it makes the loader call Destroy once its dependency
            // references are released.
            bool isError = false;
            //资源当前就已经是加载好的，所以将资源赋值给当前的AB包资源
            if (abData == null || abData.www == null){
                isError = true;
                Trace.LogWarning("资源加载失败：" + path);
                Fire(new BaseEvent(LoadEvent.LOAD_ERROR));
            }
            else if (abData.www.assetBundle != null)
            {
                if (abData.assetBundle == null)
                {
                    abData.assetBundle = abData.www.assetBundle;
                }
                // Loaded by name each time: loaders sharing a bundle may each name another asset.
                abData.resource = abData.assetBundle.LoadAsset(resourceName);
               
                // If the bundle has no asset of that name, LoadAsset returns null and
                // LOAD_COMPLETE still fires with resource null.
                resource = abData.resource;

                // Fired before this loader drops its own reference, so handlers run while the
                // bundle is still held; Unload(false) in Dispose leaves the loaded asset itself
                // usable.
                Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));

                abData.quoteNum--;
                if (abData.quoteNum <= 0)
                {
                    abData.Dispose();
                    abManager.loadedResources.Remove(url);
                }

            }
            else { //加载Assetbundle包失败 abData.www.assetBundle = null;
                isError = true;
                Trace.Log("资源加载失败：" + url);
                Fire(new BaseEvent(LoadEvent.LOAD_ERROR));
                // The failed bundle leaves the cache once nobody holds it, so a later load retries.
                abData.quoteNum--;
                if (abData.quoteNum <= 0)
                    abManager.loadedResources.Remove(url);
            }


            // Dependency references are held a little longer: one fixed-update step on most
            // platforms, 20 s on WINDOWS, so loads starting in that window find the bundles still
            // cached. On WINDOWS the in-flight count drops before the wait, which frees Client's
            // slot.
            if (BasicScript.ClientConfig.PLATFORM != BasicScript.PlatformType.WINDOWS)
            {
                yield return new WaitForFixedUpdate();
            }
            else {// PC端20s内不需要加载资源 这里的延时是回收机制
                abManager.loadingResNum--;
                yield return new WaitForSeconds(20);
            }

            // 卸载依赖的资源
            for (int i = 0; i < wwws.Length; i++)//销毁当前资源相关的依赖资源
            {
                // Checked because another loader may already have released and removed the entry.
                if (wwws[i] != null && abManager.loadedResources.ContainsKey(wwws[i].url))
                {
                    abData = abManager.loadedResources[wwws[i].url];
                    abData.quoteNum--;
                    if (!wwws[i].dontDestroy  && abData.quoteNum <= 0)//该AB中资源没有内引用了
                    {
                        abData.Dispose();
                        abManager.loadedResources.Remove(wwws[i].url);//将AB包从缓存中移除
                    }
                }
            }

            wwws = null;
            if (isError)
            {
                // Runs after LOAD_ERROR has fired and clears every handler, so this loader reports
                // nothing more.
                Destroy();
            }

            if (BasicScript.ClientConfig.PLATFORM != BasicScript.PlatformType.WINDOWS)
            {
                // On other platforms the in-flight count drops only after the dependencies are
                // released.
                abManager.loadingResNum--;
            }
        }

        /// <summary>
        /// 销毁资源
        /// </summary>
        public override void Destroy()
        {
            // Drops handlers and the asset reference; cache entries are left to their reference
            // counts.
            base.Destroy();
            resource = null;
        }

    }
}
