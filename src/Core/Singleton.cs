/*
 * Gives each T one lazily created shared instance, built on the first read of Instance; deriving
 * from EventObject lets such singletons Bind and Fire events.
 */
namespace Game.Core
{
    /// <summary>
    /// 通用单例模式
    /// </summary>
    public class Singleton<T> : EventObject where T : new()
    {
        private static T m_Instance;
        private static readonly object m_Lock = new object();

        /// <summary>
        /// 实例
        /// </summary>
        public static T Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    lock (m_Lock)
                    {
                        // default(T) is null only for reference types, so those get new T().
                        m_Instance = default(T) == null ? new T() : default(T);
                    }
                }
                return m_Instance;
            }
        }
    }
}
