/*
 * Records one dependency bundle request, its resolved url in loadedResources, and whether release
 * must keep it cached.
 */
using System;

namespace Game.Core.Loader
{
    class AssetBundleRequestData
    {
        public UnityEngine.AssetBundleCreateRequest www;
        public String url;
        public bool dontDestroy;

        public AssetBundleRequestData(UnityEngine.AssetBundleCreateRequest www,String url, bool dontDestroy) {
            this.www = www;
            this.url = url;
            this.dontDestroy = dontDestroy;
        }
    }
}
