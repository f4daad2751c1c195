namespace Game.Core
{
	/// <summary>
	/// Signature for listeners that receive a BaseEvent.
	/// </summary>
	public delegate void EventObjectHandler(BaseEvent evt);
}

namespace Game.Core
{
    /// <summary>
    /// Lifecycle pair for game objects: Init sets up and Destroy releases.
    /// </summary>
    public interface IObject
    {
        /// <summary>
        /// 销毁
        /// </summary>
        void Destroy();

        /// <summary>
        /// 初始化
        /// </summary>
        void Init();

    }
}
