/*
 * Keeps a stack of ready instances. EnsurePopulated tops it up to capacity, Reserve pops one after
 * pushing a factory batch when the stack is empty, and Release pushes any item back without
 * checks.
 */
using System;
using System.Collections.Generic;

namespace Carbon.Core.Pooling
{
    // One pool behind both name pairs (Reserve/Release and Get/Return) and both constructor orders.
    public class StackPool<T> where T : class
    {
        private readonly Stack<T> mItems;
        private readonly Func<T> mFactory;
        private readonly Func<int> mGrowthAmount;
        private readonly int mCapacity;

        public StackPool(int capacity, Func<T> factory, Func<int> growthAmount)
        {
            mItems = new Stack<T>(capacity);
            mFactory = factory;
            mGrowthAmount = growthAmount;
            mCapacity = capacity;
        }

        public StackPool(Func<T> factory, int capacity, int growthAmount)
            : this(capacity, factory, () => growthAmount)
        {
        }

        public int Count => mItems.Count;

        public void EnsurePopulated()
        {
            while (mItems.Count < mCapacity)
            {
                mItems.Push(mFactory());
            }
        }

        public void Flush() => mItems.Clear();

        public T Reserve()
        {
            if (mItems.Count == 0)
            {
                // At least one item is made even when the growth function returns 0 or less, so
                // the Pop always has an item. For example, a growth of 4 pushes four items,
                // returns one and leaves three.
                int growth = Math.Max(1, mGrowthAmount());
                for (int i = 0; i < growth; ++i)
                {
                    mItems.Push(mFactory());
                }
            }

            return mItems.Pop();
        }

        public void Release(T item) => mItems.Push(item);
        public T Get() => Reserve();
        public void Return(T item) => Release(item);
    }
}
