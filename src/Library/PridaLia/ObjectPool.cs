/*
 * Reuses GameObjects per prefab. CreatePool fills a prefab's list with inactive clones. Spawn
 * takes the last usable clone from that list, or instantiates one when none is left, and records
 * which prefab it came from. Recycle deactivates a recorded clone and returns it to that prefab's
 * list. Both dictionaries are static, so they persist across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PridaLia
{
    public static class ObjectPool
    {
        private static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

        public static void CreatePool<T>(this T prefab, int n) where T : Component
        {
            for (int i = 0; i < n; i++)
            {
                GameObject clone = Object.Instantiate(prefab.gameObject);
                clone.SetActive(false);
                PoolOf(prefab.gameObject).Add(clone);
            }
        }

        public static T Spawn<T>(this T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            List<GameObject> pool = PoolOf(prefab.gameObject);
            GameObject clone = null;
            // Destroyed clones compare equal to null under Unity's null check, so the loop
            // discards them until it finds a live one or the list is empty.
            while (clone == null && pool.Count > 0)
            {
                clone = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            if (clone == null)
            {
                clone = Object.Instantiate(prefab.gameObject, position, rotation);
            }
            else
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
                clone.SetActive(true);
            }
            // The prefab is recorded on both paths, so a freshly instantiated clone can be
            // recycled too.
            prefabOf[clone] = prefab.gameObject;
            return clone.GetComponent<T>();
        }

        public static void Recycle(this GameObject clone)
        {
            if (prefabOf.Remove(clone, out GameObject prefab))
            {
                clone.SetActive(false);
                PoolOf(prefab).Add(clone);
            }
            else
            {
                // A clone that Spawn never handed out, or that has already been recycled, is
                // destroyed rather than pooled.
                Object.Destroy(clone);
            }
        }

        private static List<GameObject> PoolOf(GameObject prefab)
        {
            if (!pools.TryGetValue(prefab, out List<GameObject> pool))
            {
                pool = new List<GameObject>();
                pools[prefab] = pool;
            }
            return pool;
        }
    }
}
