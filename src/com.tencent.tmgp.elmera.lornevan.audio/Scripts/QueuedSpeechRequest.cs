#region

using Carbon.Core.Pooling;

#endregion

namespace Carbon.Audio.Unity {
    public class QueuedSpeechRequest : StaticallyPooledObjectBase< QueuedSpeechRequest > {
        public SpeechService.ResolvedSpeechRequest ResolvedRequest { get; private set; }
        public SpeechObject SpeechObject { get; private set; }
        public IAudioObject AudioObject { get; private set; }
        public IAudioEventCallback Callback { get; private set; }
        public long TimeQueued { get; private set; }

        public static QueuedSpeechRequest Reserve(
            SpeechService.ResolvedSpeechRequest request,
            SpeechObject speechObject,
            IAudioObject audioObject,
            IAudioEventCallback callback,
            long timeQueued
        ) {
            QueuedSpeechRequest queuedSpeechRequest = Reserve();
            queuedSpeechRequest.ResolvedRequest = request;
            queuedSpeechRequest.SpeechObject	= speechObject;
            queuedSpeechRequest.AudioObject		= audioObject;
            queuedSpeechRequest.Callback		= callback;
            queuedSpeechRequest.TimeQueued		= timeQueued;
            return queuedSpeechRequest;
        }

        protected override void OnReturnToPool() {
            ResolvedRequest	= null;
            SpeechObject	= null;
            AudioObject		= null;
            Callback		= null;
            TimeQueued		= 0L;
        }

        public bool IsQueueable {
            get { return ResolvedRequest.IsLine; }
        }

        public int Priority {
            get { return ResolvedRequest.Properties.Priority; }
        }

        //
        // Comparison
        //
        public bool IsOlderThan( QueuedSpeechRequest request ) {
            return TimeQueued < request.TimeQueued;
        }

        public bool IsBlockedByGlobalPriority( int priority ) {
            return ResolvedRequest.Properties.BlockedByGlobalPriority == priority;
        }

        public bool IsMoreImportantThan( QueuedSpeechRequest request ) {
            return Priority > request.Priority
                || Priority == request.Priority && IsOlderThan( request );
        }

        public bool IsExpiredAtTime( long timeNow ) {
            long expirationTime = TimeQueued + (long)( ResolvedRequest.Properties.QueueLifetime * 1000f );
            return expirationTime < timeNow;
        }

        //
        // Playback State
        //
        public bool IsSpeechViewPlaying() {
            return Callback is RequestedAudioEventCallback;
        }

        public bool IsSpeechViewPending() {
            return AudioObject.IsSpeechViewPending;
        }

        public bool IsSpeechViewPlayingOrPending() {
            return IsSpeechViewPlaying() || IsSpeechViewPending();
        }

        //
        // Queue Candidate Checks
        //
        public bool IsCandidateForDequeueing( int priority ) {
            return !IsSpeechViewPlayingOrPending()
                && IsQueueable
                && SpeechObject.CurrentlyPlayingPriority <= priority
                && ResolvedRequest.Properties.BlockedByGlobalPriority != priority;
        }

        //
        // Debug
        //
        public override string ToString() {
            return ResolvedRequest.ToString();
        }
    }
}
