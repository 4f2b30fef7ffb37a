/*
 * Reuses Unity instances per source prefab. Spawn pops a pooled instance of that prefab, or
 * instantiates a new one, and activates it. Despawn deactivates and unparents any instance but
 * pools it only if this manager instantiated it. mFree keeps the same instance from being pushed
 * twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Carbon.Core.Pooling
{
    // Spawns prefab instances and keeps despawned ones (inactive, unparented) for reuse.
    public class SpawnPoolManager
    {
        /// <summary>
        /// The source prefab of each instance this manager instantiated; entries are never removed.
        /// </summary>
        private readonly Dictionary<GameObject, GameObject> mPrefabOfInstance = new Dictionary<GameObject, GameObject>();
        private readonly Dictionary<GameObject, Stack<GameObject>> mFreeByPrefab = new Dictionary<GameObject, Stack<GameObject>>();
        private readonly HashSet<GameObject> mFree = new HashSet<GameObject>();

        public Transform Spawn(GameObject prefab)
        {
            GameObject instance = null;
            if (mFreeByPrefab.TryGetValue(prefab, out var free))
            {
                // Skip instances destroyed while pooled.
                while (free.Count > 0 && instance == null)
                {
                    instance = free.Pop();
                    // mFree must drop the popped instance so that a later Despawn can pool it
                    // again.
                    mFree.Remove(instance);
                }
            }

            if (instance == null)
            {
                instance = Object.Instantiate(prefab);
                mPrefabOfInstance[instance] = prefab;
            }

            // Pooled instances are inactive, so activation is needed on both paths.
            instance.SetActive(true);
            return instance.transform;
        }

        public void Despawn(Transform instance)
        {
            if (instance != null)
            {
                Despawn(instance.gameObject);
            }
        }

        public void Despawn(GameObject instance)
        {
            if (instance == null)
            {
                return;
            }

            instance.SetActive(false);
            instance.transform.SetParent(null, false);
            if (mPrefabOfInstance.TryGetValue(instance, out var prefab) && mFree.Add(instance))
            {
                if (!mFreeByPrefab.TryGetValue(prefab, out var free))
                {
                    free = new Stack<GameObject>();
                    mFreeByPrefab[prefab] = free;
                }

                free.Push(instance);
            }
        }
    }
}
