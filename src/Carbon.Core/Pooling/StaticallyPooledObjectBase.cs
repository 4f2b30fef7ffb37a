/*
 * Gives each derived type T its own static StackPool, because every closed generic type has
 * separate statics. InitializePool must run before Reserve or ReturnToPool, and ShutdownPool drops
 * the pool.
 */
namespace Carbon.Core.Pooling
{
    // A type with one static pool of its instances; the start initialises it.
    public abstract class StaticallyPooledObjectBase<T> where T : StaticallyPooledObjectBase<T>, new()
    {
        private static StackPool<T> sPool;

        public static void InitializePool(int poolSize, int growthAmount)
        {
            sPool = new StackPool<T>(() => new T(), poolSize, growthAmount);
            sPool.EnsurePopulated();
        }

        public static void ShutdownPool()
        {
            sPool = null;
        }

        public static T Reserve() => sPool.Reserve();

        public void ReturnToPool()
        {
            // The hook runs before the instance is pushed back, so derived types clear their state
            // first.
            OnReturnToPool();
            sPool.Release((T)this);
        }

        protected virtual void OnReturnToPool()
        {
        }
    }
}
