/*
 * Holds one pooled speech request, stamped with the millisecond time it was queued. It carries the
 * resolved line with its event properties and tags, plus the speaker, the audio object and the
 * callback. Create or Reserve fills a pooled instance, and OnReturnToPool wipes every field so a
 * reused instance carries nothing over. Requests rank by higher Properties.Priority first, then by
 * earlier TimeQueued. CompareTo returns -1 for the more important one, so an ascending sort puts
 * the request to play next at the front. Queue time plus QueueLifetime gives expiry, and
 * IsCandidateForDequeueing decides which queued entries may start.
 */
#region

using System;
using Carbon.Core.Pooling;

#endregion

namespace Carbon.Audio.Unity {
    public class QueuedSpeechRequest : StaticallyPooledObjectBase< QueuedSpeechRequest >, IComparable< QueuedSpeechRequest > {
        public SpeechService.ResolvedSpeechRequest ResolvedRequest { get; private set; }
        public SpeechObject SpeechObject { get; private set; }
        public IAudioObject AudioObject { get; private set; }
        public IAudioEventCallback Callback { get; private set; }
        public long TimeQueued { get; private set; }
        public SpeechLineSet LineSet { get; private set; }
        public PlayFlags PlayFlags { get; set; }
        public bool StopFromNextUpdate { get; set; }
        public bool HasRetransmission { get; set; }
        public long Start { get; set; }
        public long End { get; set; }

        public SpeechEventProperties Properties => ResolvedRequest.Properties;
        public SpeechLine Line => ResolvedRequest.Line;
        public AudioTagCollection Tags => ResolvedRequest.Tags;

        // the time the request expires at (IsExpiredAtTime), and the time it is due
        public long CurrentSampleTime => TimeQueued + (long)( ResolvedRequest.Properties.QueueLifetime * 1000f );
        /// <summary>
        /// Equal to TimeQueued itself, so a request counts as due from the moment it is queued.
        /// </summary>
        public long TimeToStartSampleTime => TimeQueued;

        // queued on the audio service's clock (CurrentTimeStamp, game time in ms)
        public static QueuedSpeechRequest Create( SpeechLine line, SpeechEventProperties properties, AudioTagCollection tags,
                                                  SpeechObject speechObject, IAudioObject audioObject, IAudioEventCallback callback ) {
            // Game time in seconds is scaled to whole milliseconds, the same scale the expiry
            // check uses for QueueLifetime * 1000.
            QueuedSpeechRequest queuedSpeechRequest = Reserve( new SpeechService.ResolvedSpeechRequest( line, properties, tags ),
                speechObject, audioObject, callback, (long)( UnityEngine.Time.time * 1000f ) );
            // Copied after Reserve so the request keeps the speaker's line set from queue time
            // even if CurrentLineSet changes later; speechObject must not be null here.
            queuedSpeechRequest.LineSet = speechObject.CurrentLineSet;
            return queuedSpeechRequest;
        }

        public static QueuedSpeechRequest Reserve(
            SpeechService.ResolvedSpeechRequest request,
            SpeechObject speechObject,
            IAudioObject audioObject,
            IAudioEventCallback callback,
            long timeQueued
        ) {
            // Called directly, this leaves LineSet null and PlayFlags None, because the pooled
            // instance was cleared on return; Create sets LineSet afterwards.
            QueuedSpeechRequest queuedSpeechRequest = Reserve();
            queuedSpeechRequest.ResolvedRequest = request;
            queuedSpeechRequest.SpeechObject	= speechObject;
            queuedSpeechRequest.AudioObject		= audioObject;
            queuedSpeechRequest.Callback		= callback;
            queuedSpeechRequest.TimeQueued		= timeQueued;
            return queuedSpeechRequest;
        }

        protected override void OnReturnToPool() {
            // Cleared so a pooled instance holds no references to speakers, audio objects or
            // callbacks, and a reused one starts from the same defaults as a new one.
            ResolvedRequest	= default;
            SpeechObject	= null;
            AudioObject		= null;
            Callback		= null;
            TimeQueued		= 0L;
            LineSet			= null;
            PlayFlags		= PlayFlags.None;
            StopFromNextUpdate	= false;
            HasRetransmission	= false;
            Start			= 0L;
            End				= 0L;
        }

        public bool IsQueueable {
            // Only requests that resolved to a line count as queueable; the callback also skips
            // the event tracker for any other request.
            get { return ResolvedRequest.IsLine; }
        }

        public int Priority {
            get { return ResolvedRequest.Properties.Priority; }
        }

        //
        // Comparison
        //
        public bool IsOlderThan( QueuedSpeechRequest request ) {
            // Strict comparison: two requests queued in the same millisecond are not older than
            // each other.
            return TimeQueued < request.TimeQueued;
        }

        public bool IsBlockedByGlobalPriority( int priority ) {
            // Exact match only: a request is blocked just when the given priority equals its
            // BlockedByGlobalPriority value.
            return ResolvedRequest.Properties.BlockedByGlobalPriority == priority;
        }

        public bool IsMoreImportantThan( QueuedSpeechRequest request ) {
            // Example: priority 5 queued at 2000 beats priority 3 queued at 1000; between two
            // priority-5 requests queued at 1000 and 2000, the one at 1000 wins.
            return Priority > request.Priority
                || Priority == request.Priority && IsOlderThan( request );
        }

        public int CompareTo( QueuedSpeechRequest request ) {
            // Returns 0 only when neither side wins, that is, equal priority and equal TimeQueued.
            return IsMoreImportantThan( request ) ? -1 : request.IsMoreImportantThan( this ) ? 1 : 0;
        }

        public bool CanBeInterrupt( QueuedSpeechRequest request ) {
            // True when the given request outranks this one under the same priority-then-age rule;
            // a request never outranks itself.
            return request.IsMoreImportantThan( this );
        }

        public bool IsExpiredAtTime( long timeNow ) {
            // Same value as CurrentSampleTime. Example: queued at 10000 with a 2.5 s lifetime, it
            // is not expired at 12500 but is expired at 12501; a lifetime of 0 expires once the
            // clock passes the queue time.
            long expirationTime = TimeQueued + (long)( ResolvedRequest.Properties.QueueLifetime * 1000f );
            return expirationTime < timeNow;
        }

        //
        // Playback State
        //
        public bool IsSpeechViewPlaying() {
            // A type test only; a null Callback gives false.
            return Callback is RequestedAudioEventCallback;
        }

        public bool IsSpeechViewPending() {
            // Dereferences AudioObject, so it must be set whenever this is reached.
            return AudioObject.IsSpeechViewPending;
        }

        public bool IsSpeechViewPlayingOrPending() {
            // Short-circuits: AudioObject is only consulted when the callback test is false.
            return IsSpeechViewPlaying() || IsSpeechViewPending();
        }

        //
        // Queue Candidate Checks
        //
        public bool IsCandidateForDequeueing( int priority ) {
            // All four conditions must hold. Example with priority 5: a speaker playing at 3
            // passes and one playing at 6 fails. A request whose BlockedByGlobalPriority is 5
            // fails even when everything else passes.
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
