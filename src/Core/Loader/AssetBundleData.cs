using System;

namespace Game.Core.Loader
{
    /// <summary>
    /// Cache entry for one bundle. quoteNum counts the loaders holding it and starts at 1 for the
    /// loader that created it. The entry is disposed when the count reaches 0.
    /// </summary>
    public class AssetBundleData
    {
        /// <summary>
        /// 被引用次数
        /// </summary>
        public int quoteNum;
        /// <summary>
        /// 资源请求
        /// </summary>
        public UnityEngine.AssetBundleCreateRequest www;
        /// <summary>
        /// AB包
        /// </summary>
        public UnityEngine.AssetBundle assetBundle;
        /// <summary>
        /// AB包加载进度
        /// </summary>
        public UnityEngine.AssetBundleRequest request;
        /// <summary>
        /// 资源
        /// </summary>
        public UnityEngine.Object resource;
        /// <summary>
        /// 精灵动画
        /// </summary>
        public UnityEngine.Sprite[] sprites;

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <param name="www">Www.</param>
        /// <param name="quoteNum">被引用次数</param>
        public AssetBundleData(UnityEngine.AssetBundleCreateRequest www, int quoteNum=1) {
            this.quoteNum = quoteNum;
            this.www = www;
        }

        /// <summary>
        /// 销毁资源
        /// </summary>
        public void Dispose() {
            if (assetBundle) {
                // Unload(false) frees the bundle but keeps assets already loaded from it, so
                // resources handed out stay usable.
                assetBundle.Unload(false);
            }
            assetBundle = null;
            if (www != null) {
                www = null;
            }
            request = null;
            resource = null;
            sprites = null;
        }

    }
}
