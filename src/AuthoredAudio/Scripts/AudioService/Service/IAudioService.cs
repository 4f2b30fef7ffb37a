using System;
using System.Collections.Generic;
using UnityEngine;

namespace Carbon.Audio.Unity
{
    using Core;
    using Core.Collections;
    using Core.Collections.Extensions;

    /// <summary>
    /// Also an IUpdate, so whatever drives updates must tick it.
    /// </summary>
    public interface IAudioService : IUpdate
    {
        WwiseNameService NameService { get; }
        WwiseProjectDataService ProjectData { get; }
        ExternalAudioSourcesMetadataService ExternalSourcesMetadata { get; }
        IAudioObject AudioObject2D { get; }
        IAudioObject AudioObjectNIS { get; }
        IAudioObject Listener { get; }
        IAudioObject AudioObjectMusic { get; }
        IEnumerable<IAudioObject> AllAudioObjects { get; }

        /// <summary>
        /// For Wwise this gets set as the default trasition time inside the AuthoredAudioHandler
        /// for the foreground audio scene (All events starting with FnL).
        /// </summary>
        int DefaultFadeOutTimeMs { get; set; }

        /// <summary>
        /// Get the global language.
        /// See AkUnitySoundEngine.SetCurrentLanguage.
        /// </summary>
        string Language { get; }

        DictionaryExtensions.KeyIterator<WwiseShortID, AudioEventCategoryInfo> ActiveCategories { get; }

        void PostEvent(WwiseShortID eventID, IAudioObject audioObject);

        void PostEvent(WwiseShortID eventID, IAudioObject audioObject, IAudioEventCallback callback);

        /// <summary>
        /// Attaches every callback in the collection to the one post.
        /// </summary>
        void PostEvent(WwiseShortID eventID, IAudioObject audioObject, Collection<IAudioEventCallback> callbacks);

        /// <summary>
        /// Like PostEvent, with fileID selecting the external source to play.
        /// </summary>
        void PostExternalSourceEvent(WwiseShortID eventID, WwiseShortID fileID, IAudioObject audioObject);

        void PostExternalSourceEvent(WwiseShortID eventID, WwiseShortID fileID, IAudioObject audioObject, IAudioEventCallback callback);

        void PostExternalSourceEvent(WwiseShortID eventID, WwiseShortID fileID, IAudioObject audioObject, Collection<IAudioEventCallback> callbacks);

        /// <summary>
        /// Targets by event ID; StopPlayingID below targets a single playing ID.
        /// </summary>
        void StopEvent(WwiseShortID eventID, IAudioObject audioObject);

        void StopPlayingID(WwiseShortID playingID, IAudioObject audioObject);

        /// <summary>
        /// fadeOutMs is in milliseconds, the same unit as DefaultFadeOutTimeMs.
        /// </summary>
        void StopPlayingID(WwiseShortID playingID, IAudioObject audioObject, int fadeOutMs);

        /// <summary>
        /// Fires OnEventReleased to all active and pending playing IDs on a given audio object that have the same callback.
        /// You can use this to release game objects with callbacks attached including ones in a collection.
        /// </summary>
        void ReleaseCallback(IAudioEventCallback callback, IAudioObject audioObject);

        void StopAll(IAudioObject audioObject);

        void PostStringToProfiler(string message, global::AkMonitorErrorLevel level);

        void ReloadAudioEventConfigData();

        void SetSwitch(WwiseShortID switchGroup, WwiseShortID switchValue, IAudioObject audioObject);

        void SetRtpc(WwiseShortID rtpcID, float rtpcValue, IAudioObject audioObject);

        void SetGlobalRtpc(WwiseShortID rtpcID, float rtpcValue);

        float QueryParameter(WwiseShortID parameterID, IAudioObject audioObject);

        WwiseShortID QuerySwitch(WwiseShortID switchID, IAudioObject audioObject);

        bool HasRequestedEvents(IAudioObject audioObject);

        /// <summary>
        /// Try forms report success in the return value; read the out value only when it is true.
        /// </summary>
        bool TryQueryParameter(WwiseShortID parameterID, IAudioObject audioObject, out float parameter);

        bool TryQuerySwitch(WwiseShortID switchID, IAudioObject audioObject, out WwiseShortID switchValue);

        float QueryRadius(IAudioObject audioObject);

        int QueryNumRegisteredObjects();

        int QueryNumUnregisteringObjects();

        /// <summary>
        /// Takes a playing ID, not an event ID.
        /// </summary>
        WwiseShortID QueryCategoryID(WwiseShortID playingID, IAudioObject audioObject);

        AudioEventCategoryInfo QueryCategoryInfo(WwiseShortID categoryID);

        bool TryFindAudioObjectForPlayingID(WwiseShortID playingID, out IAudioObject audioObject);

        /// <summary>
        /// Ages come back as TimeSpan, whereas CurrentTimeStamp is a millisecond count.
        /// </summary>
        TimeSpan QueryCategoryAge(WwiseShortID categoryID);

        bool HasCategoryLifetimeElapsed(WwiseShortID categoryID);

        bool AudioObjectExists(IAudioObject audioObject);

        /// <summary>
        /// Spawns under a parent transform; the overload below spawns at an explicit position and
        /// orientation instead.
        /// </summary>
        IAudioObject SpawnAudioObject(Transform parent, string friendlyName);

        IAudioObject SpawnAudioObject(Vector3 pos, Vector3 forward, Vector3 up, string friendlyName);

        void FlagAudioObjectForDespawn(IAudioObject audioObject);

        void LoadBank(string bankName);

        void UnloadBank(string bankName);

        void ApplicationFocus(bool focused);

        void Shutdown();

        void ConnectToAuthoringTool();

        /// <summary>
        /// Milliseconds of game time, the clock speech requests are queued and cooled down by.
        /// </summary>
        long CurrentTimeStamp { get; }

        /// <summary>
        /// Stops the speech view updates of the speaker with that key.
        /// </summary>
        void StopSystemCallbacks(ulong key);

        void StartSpeechVizUpdates(SpeechObject speechObject, SpeechLine speechLine, AudioTagCollection tags);
    }
}
