/*
 * Tracks event requests from posting until their events end, answers the sound engine's callbacks
 * and retires despawned audio objects. RequestEvent queues a request, gives it a category and
 * tells its callbacks it was requested. When an event starts, OnWwiseEventCallback adds it to its
 * audio object. When it ends, that method unmaps the playing ID, drops it from the category
 * tracker and returns the request to the shared pool. OnAkCallback forwards the same start and end
 * to each request callback only while the request still holds that callback.
 */
using System;
using System.Collections.Generic;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The audio service's request bookkeeping, its handling of the sound engine's callbacks, despawning and the
    /// speech service's clock and view updates.
    /// </summary>
    public partial class AudioService
    {
        private int mFrameNumber;
        private IEventSystem mEventSystem;
        private ulong mRequestsAudioObjectID;
        private readonly AudioTagCollection mAudioEventPropertiesQuery = new AudioTagCollection();
        /// <summary>
        /// Owns the request pool: Create spawns from it, and the end of an event despawns back into
        /// it through mAudioEventRequests.
        /// </summary>
        private readonly PendingAudioEventRequests mAudioObjectPendingRequests = new PendingAudioEventRequests(new ObjectPool<AudioEventRequest>());
        private readonly ObjectPool<AudioTagCollection> mTempAudioTagCollection = new ObjectPool<AudioTagCollection>();
        private readonly ObjectPool<Collection<WwiseShortID>> mTempPlayingIDPool = new ObjectPool<Collection<WwiseShortID>>();
        /// <summary>
        /// Scratch list refilled for each object that UpdateUnregisteringAudioObjects checks.
        /// </summary>
        private readonly Collection<WwiseShortID> mTempPlayingIDs = new Collection<WwiseShortID>();
        /// <summary>
        /// Pool of per-callback data; OnAkCallback returns an entry to it on the end-of-event
        /// notice.
        /// </summary>
        private readonly ObjectPool<AudioEventCallbackData> mMainAkCallback = new ObjectPool<AudioEventCallbackData>();
        private Collection<AudioEventRequest> mEventsStillQueued = new Collection<AudioEventRequest>();
        /// <summary>
        /// Speech lines being shown, by key; there is one line per key, and a new start replaces
        /// the old one.
        /// </summary>
        private readonly Dictionary<ulong, SpeechLine> mSpeechViews = new Dictionary<ulong, SpeechLine>();

        private ObjectPool<AudioEventRequest> mAudioEventRequests => mAudioObjectPendingRequests.Pool;

        private Action<AkCallbackType, AkEventCallbackInfo, AudioEventCallbackData> mAkCallbackManagerCallbacks => OnAkCallback;

        internal WwiseInterface WwiseInterface => mWwiseInterface;

        internal int FrameNumber => mFrameNumber;

        /// <summary>
        /// Game time in whole milliseconds, truncated: a Time.time of 2.5007 s gives 2500.
        /// </summary>
        public long CurrentTimeStamp => (long)(Time.time * 1000f);

        /// <summary>
        /// Removing a key that has no view does nothing.
        /// </summary>
        public void StopSystemCallbacks(ulong key) => mSpeechViews.Remove(key);

        public void StartSpeechVizUpdates(SpeechObject speechObject, SpeechLine speechLine, AudioTagCollection tags) =>
            mSpeechViews[speechObject.Key] = speechLine;

        internal bool IsSpeechViewPending(ulong audioObjectID) => mSpeechViews.ContainsKey(audioObjectID);

        private void RequestEvent(WwiseShortID eventID, WwiseShortID fileID, IAudioObject audioObject, Scratchpad<IAudioEventCallback> callbacks)
        {
            // Category assignment reads the last of this frame's requests, so it must run after
            // the request is queued.
            AddEventToRequestQueue(eventID, fileID, audioObject, callbacks);
            TryAssignCategory(mEventsRequestedThisFrame.Last());
            // Callbacks hear of the request only after it has a category; those not implementing
            // IRequestedAudioEventCallback are skipped.
            for (var i = 0; i < callbacks.Count; ++i)
            {
                (callbacks[i] as IRequestedAudioEventCallback)?.OnEventRequested(eventID);
            }
        }

        private static Scratchpad<IAudioEventCallback> ToCallbacks(IAudioEventCallback callback)
        {
            var callbacks = new Scratchpad<IAudioEventCallback>(kExpectedMaxCallbacks);
            // A null callback gives an empty scratchpad rather than a null entry, so the request
            // never carries a null callback.
            if (callback != null)
            {
                callbacks.Add(callback);
            }

            return callbacks;
        }

        private static Scratchpad<IAudioEventCallback> ToCallbacks(Collection<IAudioEventCallback> callbacks)
        {
            var scratchpad = new Scratchpad<IAudioEventCallback>(kExpectedMaxCallbacks);
            scratchpad.AddRange(callbacks);
            return scratchpad;
        }

        private bool IsRequestFromAudioObject(ulong audioObjectID) => audioObjectID == mRequestsAudioObjectID;

        // A request dropped before its event ends: its callbacks hear that it will never play.
        private static void AbandonCallbacks(AudioEventRequest request)
        {
            for (var i = 0; i < request.Callbacks.Count; ++i)
            {
                request.Callbacks[i].Abandon();
            }
        }

        private AudioEventRequest FindPostedRequest(WwiseShortID playingID)
        {
            // Linear search of the live requests: the first one with this playing ID wins, and
            // null means no live request holds it.
            for (var i = 0; i < mAudioObjectPendingRequests.Count; ++i)
            {
                if (mAudioObjectPendingRequests[i].PlayingID == playingID)
                {
                    return mAudioObjectPendingRequests[i];
                }
            }

            return null;
        }

        // One callback of a posted request: it hears the start and the end of its event while it is still on the request.
        private void OnAkCallback(AkCallbackType type, AkEventCallbackInfo info, AudioEventCallbackData data)
        {
            var callback = data.AudioEventCallback;
            var request = FindPostedRequest(data.PlayingID);
            // A callback taken off the request, or one whose request has already been retired,
            // hears nothing more. If the service's own end handling has already removed the
            // request, this end notice is not forwarded.
            if (request != null && request.Callbacks.Contains(callback))
            {
                // A duration notice counts as the start: the callback hears the start, then the
                // length in seconds, so 1500 from the engine becomes 1.5. Every other type is
                // taken as the end.
                if (type == AkCallbackType.AK_Duration)
                {
                    (callback as IActiveAudioEventCallback)?.OnEventStarted(data.Event, data.PlayingID);
                    (callback as IAudioEventDurationCallback)?.OnEventDuration(data.PlayingID, ((AkDurationCallbackInfo)info).fDuration / 1000f);
                }
                else
                {
                    (callback as IActiveAudioEventCallback)?.OnEventEnded(data.Event, data.PlayingID);
                }
            }

            // The data goes back to the pool on the end notice whether or not it was forwarded, so
            // it must not be used after this call.
            if (type == AkCallbackType.AK_EndOfEvent)
            {
                mMainAkCallback.Despawn(data);
            }
        }

        // Every posted event: it plays on its object from its start; at its end the service lets go of it.
        private void OnWwiseEventCallback(AkCallbackType type, AkEventCallbackInfo info)
        {
            var playingID = new WwiseShortID(info.playingID);
            // Playing IDs with no audio object are ignored, for both start and end.
            if (mAudioObjectForPlayingID.TryGetValue(playingID, out var audioObjectInternal) == false)
            {
                return;
            }

            if (type == AkCallbackType.AK_Duration)
            {
                audioObjectInternal.AddEvent(new AudioEvent(info.eventID, playingID, ((AkDurationCallbackInfo)info).fDuration / 1000f));
                return;
            }

            // Any other type ends the event. The object, the playing-ID map and the category
            // tracker let go of it. The request, if still live, then leaves both lists and is
            // cleared before it goes back to the pool, so no old object or callbacks stay on it.
            audioObjectInternal.RemoveEvent(playingID);
            mAudioObjectForPlayingID.Remove(playingID);
            mCategoryTracker.RemovePlayingID(playingID);
            var request = FindPostedRequest(playingID);
            if (request != null)
            {
                mActiveEventRequests.Remove(request);
                mAudioObjectPendingRequests.Remove(request);
                request.Clear();
                mAudioEventRequests.Despawn(request);
            }
        }

        // An object flagged for despawn is unregistered and pooled once its events have ended.
        private void UpdateUnregisteringAudioObjects()
        {
            if (mUnregisteringAudioObjects.Count == 0)
            {
                return;
            }

            // Iterates over a copy of the values because objects are removed from
            // mUnregisteringAudioObjects inside the loop, and changing a dictionary while
            // enumerating it throws.
            foreach (var audioObjectInternal in new List<AudioObjectInternal>(mUnregisteringAudioObjects.Values))
            {
                var gameObject = audioObjectInternal.WwiseComponent.GameObject;
                mWwiseInterface.GetPlayingIDsFromGameObject(gameObject, mTempPlayingIDs);
                // An object with events still playing is skipped and checked again on a later
                // call.
                if (mTempPlayingIDs.Count > 0)
                {
                    continue;
                }

                // The object is unregistered first, because ReleaseAudioObjectInternal expects an
                // object the sound engine no longer knows.
                mWwiseInterface.UnregisterGameObject(gameObject);
                mUnregisteringAudioObjects.Remove(audioObjectInternal.ID);
                ReleaseAudioObjectInternal(audioObjectInternal);
                RuntimeLog.Detail(this, $"Unregistered and despawned audio object '{audioObjectInternal}'.");
            }
        }

        // Gives an object that is not registered with the sound engine back to the pool, with its proxy.
        private void ReleaseAudioObjectInternal(AudioObjectInternal audioObjectInternal)
        {
            mAllAudioObjects.Remove(audioObjectInternal.ID);
            mAllAudioObjectInterfaces.Remove(audioObjectInternal);
            // The parent of the object's transform is its proxy, which goes back to the spawn
            // pool.
            mSpawnPoolManager.Despawn(audioObjectInternal.Transform.Parent);
            audioObjectInternal.DespawnStatus = DespawnStatus.Despawned;
            audioObjectInternal.Reset();
            mAudioObjectInternalPool.Despawn(audioObjectInternal);
        }

        private void GenerateVerboseAudioDiagnostics(string reason)
        {
            // A one-line count of registered objects, unregistering objects, playing events and
            // queued requests, logged as a warning.
            RuntimeLog.Warning($"Audio diagnostics ({reason}): {mRegisteredAudioObjects.Count} registered and {mUnregisteringAudioObjects.Count} " +
                               $"unregistering objects, {mAudioObjectForPlayingID.Count} playing events, {mQueuedEventRequests.Count} queued requests.");
        }

        private void OnLowMemory()
        {
            GenerateVerboseAudioDiagnostics("Low memory");
        }
    }
}
