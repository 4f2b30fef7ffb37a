/*
 * Releases an IReleasable once its sound is denied, ends or is released, then returns itself to a
 * shared stack pool. InitializePool must run before Reserve, since sPool is null until then and
 * again after ShutdownPool. Request and start notifications do nothing. Each of the three
 * finishing calls releases the object and pools the callback, so a reserved callback should
 * receive only one of them.
 */
#region

using Carbon.Core.Pooling;

#endregion

namespace Carbon.Audio.Unity {
    public class ReleaseObjectCallback : IAudioEventCallback, IRequestedAudioEventCallback, IReleasableAudioEventCallback, IActiveAudioEventCallback {
        //
        // Pooling
        //
        private static StackPool< ReleaseObjectCallback >	sPool;
        /// <summary>
        /// Passed to StackPool as its starting capacity, with kDefaultPoolGrowthAmount as the
        /// growth step.
        /// </summary>
        private const  int kDefaultPoolSize					= 256;
        private const  int kDefaultPoolGrowthAmount			= 64;

        public static void InitializePool( int poolCapacity = kDefaultPoolSize, int poolGrowthAmount = kDefaultPoolGrowthAmount ) {
            sPool = new StackPool< ReleaseObjectCallback >( () => new ReleaseObjectCallback(), poolCapacity, poolGrowthAmount );
        }

        public static void ShutdownPool() {
            sPool = null;
        }

        //
        // Instances
        //
        private IReleasable mReleasable;

        public static ReleaseObjectCallback Reserve( IReleasable releasable ) {
            ReleaseObjectCallback callback = sPool.Reserve();
            callback.mReleasable = releasable;
            return callback;
        }

        //
        // IAudioEventCallback
        //
        public void OnEventRequested( WwiseShortID eventID ) {
        }

        public void OnEventDenied() {
            // The object is released before the callback is pooled. mReleasable is never cleared,
            // so a pooled callback keeps its last object until the next Reserve overwrites it.
            mReleasable.Release();
            sPool.Release( this );
        }

        public void OnEventStarted( WwiseShortID eventID, WwiseShortID playingID ) {
        }

        public void OnEventEnded( WwiseShortID eventID, WwiseShortID playingID ) {
            mReleasable.Release();
            sPool.Release( this );
        }

        //
        // IReleasableAudioEventCallback
        //
        public void OnEventReleased() {
            mReleasable.Release();
            sPool.Release( this );
        }
    }
}
