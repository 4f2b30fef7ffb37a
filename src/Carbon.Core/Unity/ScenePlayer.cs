/*
 * Holds one static settings object whose audio prefab pool can pre-warm a SpawnPoolManager.
 */
using Carbon.Core.Pooling;
using UnityEngine;

namespace Carbon.Core.Unity
{
    public static class PoolSceneDescriptors
    {
        public const string kPersistentAudioObjectPool = "PersistentAudioObjectPool";
    }

    public static class ScenePlayer
    {
        public static readonly ScenePlayerSettings SceneSettings = new ScenePlayerSettings();
    }

    public class ScenePlayerSettings
    {
        public readonly PrefabPool AudioPrefab = new PrefabPool();
    }

    public class PrefabPool
    {
        public GameObject Prefab { get; set; }

        // Pre-warms the spawn pool with count instances of Prefab.
        public void Init(SpawnPoolManager spawnPool, int count)
        {
            // All count instances are spawned before any is despawned, since despawning inside the
            // loop would hand the same pooled instance back each time. A count of 3 leaves at
            // least three instances of Prefab pooled.
            var instances = new Transform[count];
            for (int i = 0; i < count; ++i)
            {
                instances[i] = spawnPool.Spawn(Prefab);
            }

            foreach (var instance in instances)
            {
                spawnPool.Despawn(instance);
            }
        }
    }
}
