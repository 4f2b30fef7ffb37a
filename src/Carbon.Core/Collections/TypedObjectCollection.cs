/*
 * Stores at most one object per type argument, in two parallel lists that share an index: mTypes
 * holds the typeof(T) given to Set and mObjects the value. TryGet prefers the slot for exactly T.
 * Failing that, it returns the first stored object assignable to T, in insertion order. Apply
 * copies matching objects into a caller-supplied collection before running the action on each.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Carbon.Core.Collections
{
    // Objects stored by their static type, in the order first stored.
    public class TypedObjectCollection : IEnumerable<object>
    {
        /// <summary>
        /// Kept the same length and aligned by Set and Clear; nothing else writes these lists.
        /// </summary>
        private readonly List<Type> mTypes;
        private readonly List<object> mObjects;

        public TypedObjectCollection(int capacity)
        {
            mTypes = new List<Type>(capacity);
            mObjects = new List<object>(capacity);
        }

        public void Set<T>(T t)
        {
            // Keyed by the compile-time T, not the runtime type, so Set<object>(x) and Set<Foo>(x)
            // fill two slots.
            int index = mTypes.IndexOf(typeof(T));
            if (index >= 0)
            {
                mObjects[index] = t;
            }
            else
            {
                mTypes.Add(typeof(T));
                mObjects.Add(t);
            }
        }

        public bool TryGet<T>(out T t)
        {
            int index = mTypes.IndexOf(typeof(T));
            // A slot holding null fails the is test, so the lookup falls through to the scan.
            if (index >= 0 && mObjects[index] is T exact)
            {
                t = exact;
                return true;
            }

            // Example: after Set<Dog>(d), TryGet<Animal> finds no Animal slot, and the scan
            // returns d.
            foreach (var stored in mObjects)
            {
                if (stored is T assignable)
                {
                    t = assignable;
                    return true;
                }
            }

            t = default;
            return false;
        }

        public bool IsEmpty() => mObjects.Count == 0;

        public void Clear()
        {
            mTypes.Clear();
            mObjects.Clear();
        }

        // Runs the action on every stored object that is a T, gathered in the scratchpad first.
        public void Apply<T>(Collection<T> scratchpad, Action<T> action)
        {
            // Copying first means the action may call Set or Clear on this collection without
            // breaking the iteration; clearing afterwards drops the references.
            scratchpad.Clear();
            foreach (var stored in mObjects)
            {
                if (stored is T t)
                {
                    scratchpad.Add(t);
                }
            }

            for (int i = 0; i < scratchpad.Count; ++i)
            {
                action(scratchpad[i]);
            }

            scratchpad.Clear();
        }

        public List<object>.Enumerator GetEnumerator() => mObjects.GetEnumerator();
        IEnumerator<object> IEnumerable<object>.GetEnumerator() => mObjects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => mObjects.GetEnumerator();
    }
}
