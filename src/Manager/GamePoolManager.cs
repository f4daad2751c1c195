using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Core;

namespace Game.Manager
{
    /// <summary>
    /// Prefab pools keyed by bundle path (case-insensitive, since ResourceLoader lower-cases its
    /// path). Idle instances wait inactive under the GameObject "GamePoolManager".
    /// </summary>
    public class GamePoolManager : Singleton<GamePoolManager>
    {
        private GameObject root;
        private Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, List<Transform>> idles = new Dictionary<string, List<Transform>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Pool key of each instance handed out and not yet returned.
        /// </summary>
        private Dictionary<Transform, string> spawned = new Dictionary<Transform, string>();

        /// <summary>
        /// Creates the pool for key with preloadAmount idle instances. The limit and culling
        /// numbers are taken but not used: the pool grows as needed. A key already pooled is kept.
        /// </summary>
        public void InitPrefabPool(string key, Transform prefab, int preloadAmount, int limitAmount, int cullAbove, int cullDelay)
        {
            if (prefabs.ContainsKey(key)) return;
            prefabs.Add(key, prefab);
            idles.Add(key, new List<Transform>());
            for (int i = 0; i < preloadAmount; i++)
            {
                idles[key].Add(NewInstance(prefab));
            }
        }

        /// <summary>
        /// An active instance from the pool (under the pool root; callers reparent it), or null for
        /// a key with no pool.
        /// </summary>
        public Transform Spawn(string key)
        {
            Transform prefab;
            if (key == null || !prefabs.TryGetValue(key, out prefab)) return null;
            List<Transform> list = idles[key];
            Transform t = null;
            while (t == null && list.Count > 0)
            {
                t = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
            if (t == null) t = NewInstance(prefab);
            spawned[t] = key;
            t.gameObject.SetActive(true);
            return t;
        }

        /// <summary>
        /// Returns an instance: inactive, back under the pool root. Unknown or already returned
        /// instances are ignored.
        /// </summary>
        public void Despawn(Transform t)
        {
            string key;
            if (t == null || !spawned.TryGetValue(t, out key)) return;
            spawned.Remove(t);
            t.gameObject.SetActive(false);
            t.SetParent(GetRoot(), false);
            idles[key].Add(t);
        }

        /// <summary>
        /// Returns the instance after delay seconds.
        /// </summary>
        public void Despawn(Transform t, float delay)
        {
            Client.Instance.StartCoroutine(DelayDespawn(t, delay));
        }

        private IEnumerator DelayDespawn(Transform t, float delay)
        {
            yield return new WaitForSeconds(delay);
            Despawn(t);
        }

        /// <summary>
        /// Destroys every pool with all its instances, handed out or idle.
        /// </summary>
        public void ClearPrefabPool()
        {
            foreach (Transform t in spawned.Keys)
            {
                if (t != null) UnityEngine.Object.Destroy(t.gameObject);
            }
            if (root != null) UnityEngine.Object.Destroy(root);
            root = null;
            spawned.Clear();
            idles.Clear();
            prefabs.Clear();
        }

        private Transform GetRoot()
        {
            if (root == null) root = new GameObject("GamePoolManager");
            return root.transform;
        }

        private Transform NewInstance(Transform prefab)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab.gameObject);
            go.name = prefab.name;
            go.SetActive(false);
            go.transform.SetParent(GetRoot(), false);
            return go.transform;
        }
    }
}
