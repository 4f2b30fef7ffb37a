/*
 * Pooled callback that follows one queued speech request through its sound's lifetime and cleans
 * up when it stops. Reserve marks the speaker as busy at the request's priority. A start records
 * the playing ID and, for line requests only, reports it to the SpeechEventTracker. Denial, end or
 * release each clear the speaker's playing priority and drop the request from the tracker's
 * PlayingObjects. They then return the request to its pool and this callback to its own, so
 * neither object may be touched after one of these calls.
 */
#region

using Carbon.Core.Pooling;

#endregion

namespace Carbon.Audio.Unity {
    public class QueuedSpeechRequestCallback : StaticallyPooledObjectBase< QueuedSpeechRequestCallback >, IAudioEventCallback, IRequestedAudioEventCallback, IReleasableAudioEventCallback, IActiveAudioEventCallback {
        private SpeechEventTracker mSpeechEventTracker;
        private QueuedSpeechRequest mQueuedSpeechRequest;
        /// <summary>
        /// Set only in OnEventStarted for queueable requests; the end and release calls hand this
        /// same ID back to the tracker.
        /// </summary>
        private WwiseShortID mPlayingID;

        public static QueuedSpeechRequestCallback Reserve( SpeechEventTracker speechEventTracker, QueuedSpeechRequest request ) {
            QueuedSpeechRequestCallback callback			= Reserve();
            callback.mSpeechEventTracker					= speechEventTracker;
            callback.mQueuedSpeechRequest					= request;
            // Written before any event callback fires, so the speaker counts as busy from the
            // moment the request is handed to playback.
            request.SpeechObject.CurrentlyPlayingPriority	= request.Priority;
            return callback;
        }

        protected override void OnReturnToPool() {
            mSpeechEventTracker = null;
            mQueuedSpeechRequest = null;
            mPlayingID = 0;
        }

        //
        // IAudioEventCallback
        //
        public void OnEventRequested( WwiseShortID eventID ) {
        }

        public void OnEventDenied() {
            // A denied event never reported a start, so the tracker is not told; only the
            // speaker's priority and the pooled objects are cleaned up.
            mQueuedSpeechRequest.SpeechObject.CurrentlyPlayingPriority = 0;
            ReturnRequest();
            ReturnToPool();
        }

        public void OnEventStarted( WwiseShortID eventID, WwiseShortID playingID ) {
            // Recorded for every request, line or not, while the tracker only hears about
            // queueable ones.
            mQueuedSpeechRequest.SpeechObject.CurrentlyPlayingPlaybackID = playingID;
            if ( mQueuedSpeechRequest.IsQueueable ) {
                mSpeechEventTracker.OnEventStarted( mQueuedSpeechRequest.ResolvedRequest.Properties, mQueuedSpeechRequest.ResolvedRequest.Line, playingID );
                mPlayingID = playingID;
            }
        }

        public void OnEventEnded( WwiseShortID eventID, WwiseShortID playingID ) {
            mQueuedSpeechRequest.SpeechObject.CurrentlyPlayingPriority = 0;
            if ( mQueuedSpeechRequest.IsQueueable ) {
                mSpeechEventTracker.OnEventEnded( mPlayingID );
            }
            // The request is returned before this callback because ReturnToPool clears
            // mQueuedSpeechRequest and mSpeechEventTracker, which ReturnRequest reads.
            ReturnRequest();
            ReturnToPool();
        }

        //
        // IReleasableAudioEventCallback
        //
        public void OnEventReleased() {
            mQueuedSpeechRequest.SpeechObject.CurrentlyPlayingPriority = 0;
            if ( mQueuedSpeechRequest.IsQueueable ) {
                mSpeechEventTracker.OnEventReleased( mPlayingID );
            }
            ReturnRequest();
            ReturnToPool();
        }

        // the line is over: the speaker no longer plays it, and the request goes back to its pool
        private void ReturnRequest() {
            ulong key = mQueuedSpeechRequest.SpeechObject.Key;
            // The entry is removed only when it still points at this request, so a newer request
            // already registered for the same speaker key is left in place.
            if ( mSpeechEventTracker.PlayingObjects.TryGetValue( key, out QueuedSpeechRequest playing ) && playing == mQueuedSpeechRequest ) {
                mSpeechEventTracker.PlayingObjects.Remove( key );
            }
            // This clears the request's fields, including SpeechObject, which is why each caller
            // resets the speaker's priority before calling here.
            mQueuedSpeechRequest.ReturnToPool();
        }
    }
}
