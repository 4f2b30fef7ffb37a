/*
 * Hands out instances of T, reusing despawned ones before calling the factory. Live items are kept
 * in a reference-identity set for lookups and in All in spawn order. Init sets the factory and
 * pre-fills the free stack; without Init, Activator creates each item, which needs a public
 * parameterless constructor.
 */
using System;
using System.Collections.Generic;
using Carbon.Core.Collections;

namespace Carbon.Core.Pooling
{
    // Keeps the live (spawned) items in spawn order and reuses despawned ones.
    public class ObjectPool<T> where T : class
    {
        private readonly Stack<T> mFree = new Stack<T>();
        private readonly HashSet<T> mLive = new HashSet<T>(ReferenceEqualityComparer.Instance);
        private Func<T> mFactory = Activator.CreateInstance<T>;

        public int Count => All.Count;

        public int ReservedBlockSize { get; private set; }

        public Collection<T> All { get; } = new Collection<T>();

        public void Init(Func<T> factory, int initialCount, int reservedBlockSize)
        {
            mFactory = factory;
            ReservedBlockSize = reservedBlockSize;
            for (int i = 0; i < initialCount; ++i)
            {
                mFree.Push(factory());
            }
        }

        public T Spawn()
        {
            var item = mFree.Count > 0 ? mFree.Pop() : mFactory();
            mLive.Add(item);
            All.Add(item);
            return item;
        }

        public T Create() => Spawn();

        public void Despawn(T item)
        {
            // Despawning an item that is not live, or despawning it twice, does nothing, so it
            // cannot enter the free stack twice.
            if (mLive.Remove(item))
            {
                All.RemoveIf(live => ReferenceEquals(live, item));
                mFree.Push(item);
            }
        }

        public bool Contains(T item) => item != null && mLive.Contains(item);
    }
}
