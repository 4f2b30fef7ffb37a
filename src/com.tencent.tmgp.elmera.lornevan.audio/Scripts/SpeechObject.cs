/*
 * Pooled per-speaker state: the speaker key, the line set it last used, its playing and pending
 * priorities and the playing ID of its current sound. It also holds per-event request times,
 * per-line-set playback states and audio tag overrides. QueuedSpeechRequestCallback sets
 * CurrentlyPlayingPriority when a request is handed off, resets it to 0 when that request is
 * denied, ends or is released, and records the playing ID on start. Returning to the pool,
 * directly or through IReleasable.Release, clears all of it while keeping the same dictionary and
 * tag collection instances.
 */
#region

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Core.Pooling;

#endregion

namespace Carbon.Audio.Unity {
    public class SpeechObject : StaticallyPooledObjectBase< SpeechObject >, IReleasable {
        private int mPendingPriority;
        private WwiseShortID mCurrentlyPlayingPlaybackID;
        private int mCurrentlyPlayingPriority;

        private const int kInitialNumberOfEvents		= 8;
        private const int kInitialNumberOfLineSets		= 16; 
		private const int kInitialTagCollectionSize		= 16;
        
        /// <summary>
        /// These collections are readonly and created once per instance; Reset clears them instead
        /// of replacing them, so a reused speaker keeps its allocated storage.
        /// </summary>
        public readonly Dictionary< WwiseShortID, long > TimesSinceLastRequest;
        public readonly Dictionary< WwiseShortID, SpeechLineSetPlaybackState > LineSetPlaybackStates;
        public readonly AudioTagCollection AudioTagOverrides;

        // the speaker's audio-object ID, set by the game
        public ulong Key { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        // the line set the speaker's last line was taken from
        public SpeechLineSet CurrentLineSet { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpeechObject() {
            TimesSinceLastRequest = new Dictionary< WwiseShortID, long >( kInitialNumberOfEvents );
            LineSetPlaybackStates = new Dictionary< WwiseShortID, SpeechLineSetPlaybackState >( kInitialNumberOfLineSets );
            AudioTagOverrides = new AudioTagCollection( kInitialTagCollectionSize );
        }

        /// <summary>
        /// 0 means nothing is playing; IsCandidateForDequeueing lets a request start only while
        /// this is at or below the given priority.
        /// </summary>
        public int CurrentlyPlayingPriority {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return mCurrentlyPlayingPriority;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                mCurrentlyPlayingPriority = value;
            }
        }

        public WwiseShortID CurrentlyPlayingPlaybackID {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return mCurrentlyPlayingPlaybackID;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                mCurrentlyPlayingPlaybackID = value;
            }
        }

        public int PendingPriority {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return mPendingPriority;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                mPendingPriority = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpeechObject Reserve() {
            // Forwards to the shared pool; a reused instance arrives in the state Reset left it
            // in.
            return StaticallyPooledObjectBase< SpeechObject >.Reserve();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnReturnToPool() {
            Reset();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset() {
            TimesSinceLastRequest.Clear();
            LineSetPlaybackStates.Clear();
            AudioTagOverrides.Clear();

            CurrentlyPlayingPriority = 0;
            CurrentlyPlayingPlaybackID = 0;
            PendingPriority = 0;
            Key = 0;
            CurrentLineSet = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetOverrideOrUpdateAudioTag( AudioTag tag ) {
            // Passes the tag's key and value to the collection; ClearOverrideAudioTag removes the
            // entry again by the same key.
            AudioTagOverrides.Push( tag.Key, tag.Value );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearOverrideAudioTag( WwiseShortID key ) {
            AudioTagOverrides.Remove( key );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IReleasable.Release() {
            ReturnToPool();
        }
    }
}
