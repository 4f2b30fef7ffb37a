/*
 * Wraps a Dictionary in small structs that expose only its keys or only its values, each with
 * Count and foreach support. A KeyIterator also offers Contains. Their public GetEnumerator
 * returns the dictionary's own struct enumerators, so foreach over an iterator needs no boxed
 * enumerator. The iterators hold a reference to the dictionary, so later changes to it show
 * through.
 */
using System.Collections;
using System.Collections.Generic;

namespace Carbon.Core.Collections.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A default(KeyIterator) holds no dictionary, and Count, Contains and GetEnumerator then
        /// throw NullReferenceException.
        /// </summary>
        public struct KeyIterator<TKey, TValue> : IEnumerable<TKey>
        {
            private readonly Dictionary<TKey, TValue> mDictionary;

            public KeyIterator(Dictionary<TKey, TValue> dictionary)
            {
                mDictionary = dictionary;
            }

            public int Count => mDictionary.Count;
            /// <summary>
            /// Changing the dictionary while this enumerator is in use makes it throw
            /// InvalidOperationException on the next MoveNext.
            /// </summary>
            public Dictionary<TKey, TValue>.KeyCollection.Enumerator GetEnumerator() => mDictionary.Keys.GetEnumerator();
            /// <summary>
            /// Uses the dictionary's hash lookup, so this is O(1) rather than a scan of the keys.
            /// </summary>
            public bool Contains(TKey key) => mDictionary.ContainsKey(key);
            /// <summary>
            /// Reached only through the interface, for example from LINQ, and then the struct
            /// enumerator is boxed.
            /// </summary>
            IEnumerator<TKey> IEnumerable<TKey>.GetEnumerator() => GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        public struct ValueIterator<TKey, TValue> : IEnumerable<TValue>
        {
            private readonly Dictionary<TKey, TValue> mDictionary;

            public ValueIterator(Dictionary<TKey, TValue> dictionary)
            {
                mDictionary = dictionary;
            }

            public int Count => mDictionary.Count;
            public Dictionary<TKey, TValue>.ValueCollection.Enumerator GetEnumerator() => mDictionary.Values.GetEnumerator();
            IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator() => GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// Cheap to call per loop; only a struct with one reference is created.
        /// </summary>
        public static KeyIterator<TKey, TValue> IterateKeys<TKey, TValue>(this Dictionary<TKey, TValue> d)
        {
            return new KeyIterator<TKey, TValue>(d);
        }

        public static ValueIterator<TKey, TValue> IterateValues<TKey, TValue>(this Dictionary<TKey, TValue> d)
        {
            return new ValueIterator<TKey, TValue>(d);
        }
    }
}
