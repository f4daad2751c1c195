/*
 * Loads every Sprite in one asset bundle, without its dependencies, and starts at once rather than
 * through Client's queue and cap. An ordinary loader shares the AssetBundleManager.loadedResources
 * entry and its quoteNum count with other loaders. A common-resource loader instead takes the
 * entry out of that cache, or loads a fresh one, and keeps it to itself. The Sprite array is
 * cached on the entry, so loaders of the same bundle share one array. With isUnloadAB the
 * reference is dropped right after loading; without it the loader keeps assetBundle until
 * Destroy(true) releases it.
 */
using System;
using UnityEngine;
using System.Collections;
using Game.Manager;
using Game.Main.Event;

namespace Game.Core.Loader
{
    /// <summary>
    /// 精灵动画资源加载器
    /// </summary>
    public class SpriteLoader : EventObject
    {
        /// <summary>
        /// 资源路径
        /// </summary>
        public string path;
        /// <summary>
        /// 加载后的资源名
        /// </summary>
        public string resourceName;
        /// <summary>
        /// 加载后资源
        /// </summary>
        public Sprite[] resource;
        /// <summary>
        /// AB包
        /// </summary>
        public AssetBundle assetBundle;
        /// <summary>
        /// 资源请求参数
        /// </summary>
        public object parameters;
        /// <summary>
        /// 是否卸载AB包
        /// </summary>
        private bool isUnloadAB;
        /// <summary>
        /// 是否是公共资源
        /// </summary>
        private bool isCommonRes;

        /// <summary>
        /// 加载动画资源
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <param name="resourceName">加载后的资源名</param>
        /// <param name="isUnloadAB">是否卸载AB包</param>
        /// <param name="isCommonRes">是否是公共资源</param>
        public SpriteLoader(string path, string resourceName, bool isUnloadAB = true, bool isCommonRes = false)
        {
            this.path = path;
            this.resourceName = resourceName;
            this.isUnloadAB = isUnloadAB;
            this.isCommonRes = isCommonRes;
        }

        /// <summary>
        /// 开始加载资源
        /// </summary>
        public void Load()
        {
            // Starts the coroutine directly and never touches loadingResNum, so sprite loads don't
            // count against Client's cap.
            if (path != null)
            {
                Client.Instance.StartCoroutine(StartLoadResource());
            }
            else
            {
                Fire(new BaseEvent(LoadEvent.LOAD_ERROR));
            }
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Sprite GetSprite(string name)
        {
            // A linear scan that returns the first exact name match; resource must be set, i.e.
            // after LOAD_COMPLETE and before Destroy.
            for (int i = 0; i < resource.Length; i++)
            {
                if (resource[i].name.Equals(name))
                {
                    return resource[i];
                }
            }
            return null;
        }

        IEnumerator StartLoadResource()
        {
            AssetBundleManager abManager = AssetBundleManager.Instance;

            String url = BasicScript.ClientConfig.GetPath(path);
            AssetBundleData abData;
            if (!isCommonRes)
            {
                if (!abManager.loadedResources.ContainsKey(url))//公共资源中没有加载过该资源
                {
                    // Same sharing rule as ResourceLoader: the first requester adds the entry with
                    // count 1, and later ones increment it and poll every 0.05 s.
                    abManager.loadedResources.Add(url, new AssetBundleData(AssetBundle.LoadFromFileAsync(url), 1));//缓存资源
                    abData = abManager.loadedResources[url];
                    yield return abData.www;
                }
                else
                {
                    abData = abManager.loadedResources[url];
                    abData.quoteNum++;
                    while (!abData.www.isDone)
                        yield return new WaitForSeconds(0.05f);
                }
            }
            else
            {
                if (abManager.loadedResources.ContainsKey(url))//如果有就从缓存中取出
                {
                    abData = abManager.loadedResources[url];
                    // Taken out of the cache, so this loader alone holds it and a later ordinary
                    // load of the same url starts a new request.
                    abManager.loadedResources.Remove(url);
                }
                else    //没有则加载
                {
                    // A fresh request made here is never put in the cache.
                    abData = new AssetBundleData(AssetBundle.LoadFromFileAsync(url), 1);
                    
                }
                yield return abData.www;
                
            }
            if (abData.www.assetBundle != null)
            {
                if (abData.assetBundle == null)
                {
                    abData.assetBundle = abData.www.assetBundle;
                }
                // LoadAllAssets<Sprite> runs once per entry; later loaders reuse the same array.
                if (abData.sprites == null)
                {
                    abData.sprites = abData.assetBundle.LoadAllAssets<Sprite>();
                }
                resource = abData.sprites;

                if (isUnloadAB)
                {
                    // 释放AB包
                    if (BasicScript.ClientConfig.PLATFORM != BasicScript.PlatformType.WINDOWS)
                    {
                        abData.quoteNum--;
                        if (abData.quoteNum <= 0)
                        {
                            abData.Dispose();
                            abManager.loadedResources.Remove(url);
                        }
                    }
                }
                else
                {
                    // Kept so Destroy(true) can drop this loader's reference later; until then the
                    // count includes it.
                    this.assetBundle = abData.assetBundle;
                }
                Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
            }
            else
            {
                Trace.Log("Sprite资源加载失败：" + url);
                Fire(new BaseEvent(LoadEvent.LOAD_ERROR));
                // A failed cached bundle leaves the cache once nobody holds it, so a later load retries.
                abData.quoteNum--;
                // A common-resource entry is not in the cache, so only ordinary entries are
                // removed.
                if (!isCommonRes && abData.quoteNum <= 0)
                    abManager.loadedResources.Remove(url);
            }
        }

        /// <summary>
        /// 销毁资源
        /// </summary>
        public void Destroy(bool isDestroyAssetBundle = false)
        {
            base.Destroy();
            // assetBundle is set only when isUnloadAB is false, so a release happens on
            // Destroy(true) for such a loader; e.g. new SpriteLoader(p, n, false) followed by
            // Destroy() keeps the bundle cached, while Destroy(true) decrements its count.
            if (isDestroyAssetBundle || isUnloadAB)
            {
                if (assetBundle != null)
                {
                    // 释放AB包
                    if (BasicScript.ClientConfig.PLATFORM != BasicScript.PlatformType.WINDOWS)
                    {
                        AssetBundleManager abManager = AssetBundleManager.Instance;
                        AssetBundleData abData = null;
                        String url = BasicScript.ClientConfig.GetPath(path);
                        // For a common-resource loader the entry left the cache at load, so this
                        // finds one only if another loader has cached the same url since.
                        if (abManager.loadedResources.ContainsKey(url))
                        {
                            abData = abManager.loadedResources[url];
                        }
                        if (abData != null)
                        {
                            abData.quoteNum--;
                            if (abData.quoteNum <= 0)
                            {
                                abData.Dispose();
                                abManager.loadedResources.Remove(url);
                            }
                        }
                        assetBundle = null;
                    }
                }
            }
            // Cleared on every call, so GetSprite can't be used after Destroy.
            resource = null;
        }


    }
}
