namespace Game.Core.Loader
{
	/// <summary>
	/// Pairs a sprite loader with a count of its users. Dispose destroys the loader together with
	/// its bundle reference.
	/// </summary>
	public class SpriteLoaderData
    {
        /// <summary>
        /// 被引用次数
        /// </summary>
        public int quoteNum;
        /// <summary>
        /// 加载对象
        /// </summary>
        public SpriteLoader loader;

        /// <summary>
        /// 加载对象
        /// </summary>
        /// <param name="loader">Loader.</param>
        /// <param name="quoteNum">被引用次数</param>
        public SpriteLoaderData(SpriteLoader loader, int quoteNum = 1)
        {
            this.quoteNum = quoteNum;
            this.loader = loader;
        }

        /// <summary>
        /// 销毁资源
        /// </summary>
        public void Dispose() {
            if (loader != null)
            {
                // Passing true releases the cache reference even for a loader that kept its
                // bundle.
                loader.Destroy(true);
                loader = null;
            }
        }

    }
}
