using UnityEngine;
using Game.Core;

namespace Game.Manager
{
    /// <summary>
    /// Short-lived effects taken from GamePoolManager.
    /// </summary>
    public class EffectManager : Singleton<EffectManager>
    {
        /// <summary>
        /// Spawns the pooled effect at pos and returns it to the pool after seconds. A key with no
        /// pool does nothing.
        /// </summary>
        public void ShowEffect(string key, Vector3 pos, float seconds = 1f)
        {
            GamePoolManager pool = GamePoolManager.Instance;
            Transform t = pool.Spawn(key);
            if (t == null) return;
            t.position = pos;
            pool.Despawn(t, seconds);
        }
    }
}
