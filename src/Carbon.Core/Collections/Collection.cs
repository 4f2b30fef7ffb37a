/*
 * A thin wrapper over List<T> that adds stack-style access (Last, RemoveLast), append-if-absent
 * and sorted insertion. Scratchpad<T> is the same type under another name, meant for reuse as
 * temporary storage. The public GetEnumerator returns List's struct enumerator, so foreach over a
 * Collection<T> does not box it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Carbon.Core.Collections
{
    public class Collection<T> : IEnumerable<T>
    {
        private readonly List<T> mItems;

        public Collection()
        {
            mItems = new List<T>();
        }

        public Collection(int capacity)
        {
            mItems = new List<T>(capacity);
        }

        public int Count => mItems.Count;

        public T this[int index]
        {
            get => mItems[index];
            set => mItems[index] = value;
        }

        public void Add(T item) => mItems.Add(item);
        public void AddRange(IEnumerable<T> items) => mItems.AddRange(items);
        public bool Remove(T item) => mItems.Remove(item);
        public void RemoveAt(int index) => mItems.RemoveAt(index);
        /// <summary>
        /// Throws if start or count is negative or if start + count exceeds Count.
        /// </summary>
        public void RemoveAtRange(int start, int count) => mItems.RemoveRange(start, count);
        /// <summary>
        /// Returns how many items were removed.
        /// </summary>
        public int RemoveIf(Predicate<T> match) => mItems.RemoveAll(match);
        public void Clear() => mItems.Clear();
        public bool Contains(T item) => mItems.Contains(item);
        public void EnsureCapacity(int capacity) => mItems.EnsureCapacity(capacity);
        public void Sort(Comparison<T> comparison) => mItems.Sort(comparison);
        public bool IsEmpty() => mItems.Count == 0;

        /// <summary>
        /// Throws on an empty collection with its own message instead of an index error.
        /// </summary>
        public T Last()
        {
            if (mItems.Count == 0)
            {
                throw new InvalidOperationException("The collection is empty.");
            }

            return mItems[mItems.Count - 1];
        }

        /// <summary>
        /// On an empty collection, RemoveAt(-1) throws ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveLast() => mItems.RemoveAt(mItems.Count - 1);

        // Adds the item unless it is already contained.
        public bool AppendOnce(T item)
        {
            // Contains scans the whole list with default equality, so each call costs O(n).
            if (mItems.Contains(item))
            {
                return false;
            }

            mItems.Add(item);
            return true;
        }

        // Keeps the collection sorted; the item goes after any equal items.
        public void InsertBinary(T item)
        {
            // The result is only sorted if the list already was; Comparer<T>.Default throws on
            // comparison when T has no ordering.
            var comparer = Comparer<T>.Default;
            int low = 0;
            int high = mItems.Count;
            while (low < high)
            {
                int mid = low + (high - low) / 2;
                // Trace for [1,3,3,5] with 3 inserted: mid 2 (3<=3) gives low 3, mid 3 (5>3) gives
                // high 3, and the insert at 3 gives [1,3,3,3,5].
                if (comparer.Compare(mItems[mid], item) <= 0)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }

            mItems.Insert(low, item);
        }

        public List<T>.Enumerator GetEnumerator() => mItems.GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => mItems.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => mItems.GetEnumerator();
    }

    // A reusable temporary collection.
    public class Scratchpad<T> : Collection<T>
    {
        public Scratchpad()
        {
        }

        public Scratchpad(int capacity) : base(capacity)
        {
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// Being an extension method, it can be called on a null reference and then returns false.
        /// </summary>
        public static bool IsValid<T>(this Collection<T> collection) => collection != null;
    }
}
