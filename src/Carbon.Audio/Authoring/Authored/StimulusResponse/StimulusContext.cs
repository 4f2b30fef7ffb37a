/*
 * Pooled, reference-counted IContext that stores added values in a TypedObjectCollection. Reserve
 * takes an instance from a static pool shared by all contexts; callers Add values and take
 * references, usually through StimulusRequest's constructor. When Release drops the count to zero,
 * stored values get a Release action and then a NullSingletons action through Apply, the
 * collection is cleared and the instance goes back to the pool. For example, Reserve gives a count
 * of 0, building a request raises it to 1, and the service's release of that request returns it to
 * the pool.
 */
using System.Runtime.CompilerServices;

namespace Carbon.Audio.Unity.StimulusResponse
{
    using Core;
    using Core.Collections;
    using Core.Pooling;

    public class StimulusContext : IContext, IAudioTagContainer
    {
        /// <summary>
        /// Initial capacity for each context's object collection and for both static scratchpads.
        /// </summary>
        private static int kTypedCollectionCapacity = 1;

        private static int kPoolSize = 1024;

        private static int kPoolGrowthAmount = 256;

        /// <summary>
        /// Created with 1024 entries, a lambda building fresh contexts, and a lambda giving a
        /// growth amount of 256.
        /// </summary>
        private static readonly StackPool<StimulusContext> sPool = new StackPool<StimulusContext>(
            kPoolSize,
            () => new StimulusContext(),
            () => kPoolGrowthAmount);

        private static readonly Collection<IReleasable> sReleasableObjectsScratchpad = new Collection<IReleasable>(kTypedCollectionCapacity);

        private static readonly Collection<IAudioTagContainer> sTagContainersScratchpad = new Collection<IAudioTagContainer>(kTypedCollectionCapacity);

        /// <summary>
        /// A context fresh from Reserve holds 0, so it must get an AddRef before its first Release.
        /// </summary>
        private int mRefCount;

        private TypedObjectCollection mObjects = new TypedObjectCollection(kTypedCollectionCapacity);

        public string Name;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializePool()
        {
            sPool.EnsurePopulated();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShutdownPool()
        {
            sPool.Flush();
        }

        /// <summary>
        /// The returned context has no references and no stored values, since Release clears both
        /// before returning it to the pool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StimulusContext Reserve()
        {
            return sPool.Get();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRef()
        {
            ++mRefCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Release()
        {
            // A Release with no outstanding reference fails this assertion, e.g. a second Release
            // after the count already reached zero.
            Debug.AssertAlways(mRefCount > 0);
            --mRefCount;

            // Only the last holder's release tears the context down and recycles it; earlier ones
            // just decrement.
            if (mRefCount == 0)
            {
                void Evict(IReleasable releasable)
                {
                    releasable.Release();
                }

                // Stored values that are IReleasable are released here, so a context frees the
                // pooled objects it was given.
                mObjects.Apply(sReleasableObjectsScratchpad, Evict);

                void NullSingletons(IAudioTagContainer audioTagContainer)
                {
                    audioTagContainer.NullSingletons();
                }

                mObjects.Apply(sTagContainersScratchpad, NullSingletons);
                // Clearing before Return means a recycled context starts without stale values from
                // its last use.
                mObjects.Clear();
                sPool.Return(this);
            }
        }

        /// <summary>
        /// t gets no AddRef; if it is IReleasable it is released when this context's count reaches
        /// zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add<T>(T t)
        {
            mObjects.Set(t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGet<T>(out T t)
        {
            return mObjects.TryGet(out t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEmpty()
        {
            return mObjects.IsEmpty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetTagForKey(WwiseShortID tagKey, out AudioTag tag)
        {
            return mObjects.TryGetTagForKey(tagKey, out tag);
        }
    }
}
