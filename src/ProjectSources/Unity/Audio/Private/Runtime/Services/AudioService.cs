using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.AppFlow.Events;
using Carbon.Core.Collections;
using Carbon.Core.Collections.Extensions;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Core.Unity.Extensions;
using Carbon.Platform;
using Carbon.Platform.Shared;
using Carbon.Platform.Unity.Shared;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Carbon.Audio.Unity
{
    public partial class AudioService
    : IAudioService
    , IUpdate
    , ISetUp
    , IUse<AudioServiceSettings>
    , IUse<WwiseProjectDataService>
    , IUse<ExternalAudioSourcesMetadataService>
    , IUse<WwiseNameService>
    , IUse<WwiseInterface>
    , IUse<IAudioDatabaseKeyValuesReader>
    , IUse<IAudioDatabaseReader<AudioEventProperties>>
    , IUse<IAudioDatabaseReader<AudioEventCategory>>
    , IUse<IEventSystem>
    {
        #region Constants

        private const int kInitialNumAudioObjects                   = 2048;
        private const int kInitialNumAudioEvents                    = 1024;
        private const int kInitialNumAudioEventsPerObject           = 64;
        private const int kInitialNumUnregisteringAudioObjects      = 64;
        private const int kInitialTotalNumAudioObjects              = kInitialNumAudioObjects + kInitialNumUnregisteringAudioObjects;
        private const int kInitialNumCategories                     = 16;
        private const int kMaxNumEventsToDequeuePerFrame            = 4;
        private const int kExpectedMaxCallbacks                     = 8;

        private const string kDefaultLanguage                       = "English(US)";
        private const string kAudioObjectGlobalName                 = "Global Audio";
        private const string kAudioObject2DName                     = "2D Audio";
        private const string kAudioObjectNISName                    = "NIS Audio";
        private const string kAudioObjectMusicName                  = "Music Audio";
        private const string kDefaultListenerName                   = "Default Listener";
        private const string kAudioObjectAtListenerName             = "Listener";

        #endregion

        #region Fields

        private ConfigFloatVar mOptionsVolumeMaster;
        private ConfigFloatVar mOptionsVolumeMusic;
        private ConfigFloatVar mOptionsVolumeSfx;
        private ConfigFloatVar mOptionsVolumeSpeech;
        private readonly GameObject kGameObjectAtOrigin;
        private readonly GameObject kEmptyGameObjectPrefab;
        private readonly Carbon.Core.Events.EventHandler<ApplicationFocusChangedEvent> kFocusChangedDelegate;
        private WwiseShortID kMuteMusicEventID;
        private uint mLanguagePackFileId;
        private SpawnPoolManager mSpawnPoolManager;
        private string mKeyValuesFilename;
        private AudioDatabaseKeyValues mKeyValues;
        private string mAudioEventPropertiesFilename;
        private AudioEventCategoryTracker mCategoryTracker = new AudioEventCategoryTracker();
        private AudioDatabase<AudioEventProperties> mAudioEventProperties = new AudioDatabase<AudioEventProperties>();
        private ObjectPool<AudioObjectInternal> mAudioObjectInternalPool = new ObjectPool<AudioObjectInternal>();
        private Dictionary<ulong, AudioObjectInternal> mRegisteredAudioObjects = new Dictionary<ulong, AudioObjectInternal>();
        private Dictionary<ulong, AudioObjectInternal> mUnregisteringAudioObjects = new Dictionary<ulong, AudioObjectInternal>();
        private Dictionary<ulong, AudioObjectInternal> mAllAudioObjects = new Dictionary<ulong, AudioObjectInternal>();
        private Collection<IAudioObject> mAllAudioObjectInterfaces = new Collection<IAudioObject>();
        private Dictionary<WwiseShortID, AudioObjectInternal> mAudioObjectForPlayingID = new Dictionary<WwiseShortID, AudioObjectInternal>();
        private HashSet<ulong> mAudioObjectHasRequestedEvents = new HashSet<ulong>();
        private Collection<ulong> mUnregisteredAudioObjectIDs = new Collection<ulong>();
        private Collection<AudioEventRequest> mEventsRequestedThisFrame = new Collection<AudioEventRequest>();
        private Collection<AudioEventRequest> mQueuedEventRequests = new Collection<AudioEventRequest>();
        private Collection<AudioEventRequest> mActiveEventRequests = new Collection<AudioEventRequest>();
        private Collection<AudioEventRequest> mEventsToDequeueThisFrame = new Collection<AudioEventRequest>();
        private GameObject mDefaultListenerGameObject;
        private string mPoolScene;
        private AudioServiceSettings mAudioSettings;
        private WwiseInterface mWwiseInterface;
        private IAudioDatabaseKeyValuesReader mKeyValuesReader;
        private IAudioDatabaseReader<AudioEventProperties> mAudioEventPropertiesReader;
        private IAudioDatabaseReader<AudioEventCategory> mAudioEventCategoriesReader;

        #endregion

        public AudioService()
        {
            kFocusChangedDelegate = OnApplicationFocusChanged;
            kGameObjectAtOrigin = new GameObject("Audio Origin");
            kEmptyGameObjectPrefab = new GameObject("Empty Audio Object");
        }

        #region Shared Properties

        public WwiseNameService NameService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public ExternalAudioSourcesMetadataService ExternalSourcesMetadata
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public WwiseProjectDataService ProjectData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public IAudioObject AudioObjectGlobal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public IAudioObject AudioObject2D
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public IAudioObject AudioObjectNIS
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public IAudioObject AudioObjectAtListener
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public IAudioObject AudioObjectMusic
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public IAudioObject Listener
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public int DefaultFadeOutTimeMs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public string Language
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => kDefaultLanguage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostEvent(WwiseShortID eventID, IAudioObject audioObject)
        {
            RequestEvent(eventID, WwiseShortID.None, audioObject, ToCallbacks((IAudioEventCallback)null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostEvent(WwiseShortID eventID, IAudioObject audioObject, IAudioEventCallback callback)
        {
            RequestEvent(eventID, WwiseShortID.None, audioObject, ToCallbacks(callback));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostEvent(WwiseShortID eventID, IAudioObject audioObject, Collection<IAudioEventCallback> callbacks)
        {
            RequestEvent(eventID, WwiseShortID.None, audioObject, ToCallbacks(callbacks));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostExternalSourceEvent(WwiseShortID eventID, WwiseShortID fileID, IAudioObject audioObject)
        {
            RequestEvent(eventID, fileID, audioObject, ToCallbacks((IAudioEventCallback)null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostExternalSourceEvent(WwiseShortID eventID, WwiseShortID fileID, IAudioObject audioObject, IAudioEventCallback callback)
        {
            RequestEvent(eventID, fileID, audioObject, ToCallbacks(callback));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostExternalSourceEvent(WwiseShortID eventID, WwiseShortID fileID, IAudioObject audioObject, Collection<IAudioEventCallback> callbacks)
        {
            RequestEvent(eventID, fileID, audioObject, ToCallbacks(callbacks));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopEvent(WwiseShortID eventID, IAudioObject audioObject)
        {
            var audioObjectInternal = GetInternalObject(audioObject);
            for (var i = mActiveEventRequests.Count - 1; i >= 0; --i)
            {
                var request = mActiveEventRequests[i];
                if (request.AudioObject == audioObjectInternal && request.Event == eventID)
                {
                    StopPlayingID(request.PlayingID, audioObject);
                }
            }

            mEventsRequestedThisFrame.RemoveIf(request => request.AudioObject == audioObjectInternal && request.Event == eventID);
            RemoveEventFromRequestQueue(eventID, audioObjectInternal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopPlayingID(WwiseShortID playingID, IAudioObject audioObject) { StopPlayingID(playingID, audioObject, DefaultFadeOutTimeMs); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopPlayingID(WwiseShortID playingID, IAudioObject audioObject, int fadeOutMs)
        {
            mWwiseInterface.StopPlayingID(playingID, fadeOutMs);
            mAudioObjectForPlayingID.Remove(playingID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopAll(IAudioObject audioObject)
        {
            var audioObjectInternal = GetInternalObject(audioObject);
            mWwiseInterface.GetPlayingIDsFromGameObject(audioObjectInternal.WwiseComponent.GameObject, mTempPlayingIDs);
            for (var i = mTempPlayingIDs.Count - 1; i >= 0; --i)
            {
                StopPlayingID(mTempPlayingIDs[i], audioObject);
            }

            mEventsRequestedThisFrame.RemoveIf(request => request.AudioObject == audioObjectInternal);
            RemoveObjectFromRequestQueue(audioObjectInternal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReleaseCallback(IAudioEventCallback callback, IAudioObject audioObject)
        {
            var audioObjectInternal = GetInternalObject(audioObject);
            for (var i = mAudioObjectPendingRequests.Count - 1; i >= 0; --i)
            {
                var request = mAudioObjectPendingRequests[i];
                if (request.AudioObject == audioObjectInternal && request.Callbacks.Remove(callback))
                {
                    (callback as IReleasableAudioEventCallback)?.OnEventReleased();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSwitch(WwiseShortID switchGroup, WwiseShortID switchValue, IAudioObject audioObject)
        {
            var audioObjectInternal = GetInternalObject(audioObject);
            mWwiseInterface.SetSwitch(switchGroup, switchValue, audioObjectInternal.WwiseComponent.GameObject);
            audioObjectInternal.Switches.Set(switchGroup, switchValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRtpc(WwiseShortID rtpcID, float rtpcValue, IAudioObject audioObject)
        {
            var audioObjectInternal = GetInternalObject(audioObject);
            mWwiseInterface.SetRtpc(rtpcID, rtpcValue, audioObjectInternal.WwiseComponent.GameObject);
            audioObjectInternal.Rtpcs.Set(rtpcID, rtpcValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGlobalRtpc(WwiseShortID rtpcID, float rtpcValue)
        {
            mWwiseInterface.SetRtpc(rtpcID, rtpcValue, Durations.ZeroFade);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostStringToProfiler(string message, AkMonitorErrorLevel level)
        {
            mWwiseInterface.PostStringToProfiler(message, level);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float QueryParameter(WwiseShortID parameterID, IAudioObject audioObject)
        {
            return mWwiseInterface.GetParameter(parameterID, GetInternalObject(audioObject).WwiseComponent.GameObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WwiseShortID QuerySwitch(WwiseShortID switchID, IAudioObject audioObject)
        {
            return mWwiseInterface.GetSwitch(switchID, GetInternalObject(audioObject).WwiseComponent.GameObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasRequestedEvents(IAudioObject audioObject)
        {
            return mAudioObjectHasRequestedEvents.Contains(audioObject.ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryQueryParameter(WwiseShortID parameterID, IAudioObject audioObject, out float parameter)
        {
            return mWwiseInterface.TryGetParameter(
                parameterID, 
                GetInternalObject(audioObject).WwiseComponent.GameObject, 
                out parameter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryQuerySwitch(WwiseShortID switchID, IAudioObject audioObject, out WwiseShortID switchValue)
        {
            return mWwiseInterface.TryGetSwitch(
                switchID, 
                GetInternalObject(audioObject).WwiseComponent.GameObject, 
                out switchValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float QueryRadius(IAudioObject audioObject)
        {
            var proxyObject = GetProxyObject(audioObject);
            return proxyObject.GetCollider<SphereCollider>().radius;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int QueryNumRegisteredObjects()
        {
            return mRegisteredAudioObjects.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int QueryNumUnregisteringObjects()
        {
            return mUnregisteringAudioObjects.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WwiseShortID QueryCategoryID(WwiseShortID playingID, IAudioObject audioObject)
        {
            var projectEvent = mCategoryTracker.GetProjectEvent(playingID);
            if (projectEvent != null)
            {
                return projectEvent.CategoryID;
            }

            return WwiseShortID.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioEventCategoryInfo QueryCategoryInfo(WwiseShortID categoryID)
        {
            return mCategoryTracker.GetCategoryInfo(categoryID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TimeSpan QueryCategoryAge(WwiseShortID categoryID)
        {
            var categoryInfo = mCategoryTracker.GetCategoryInfo(categoryID);
            return DateTime.Now - categoryInfo.Created;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasCategoryLifetimeElapsed(WwiseShortID categoryID)
        {
            var timeSinceCreation = QueryCategoryAge(categoryID);
            var timeSinceCreationMs = (int)timeSinceCreation.TotalMilliseconds;
            var category = mAudioEventCategoriesReader.Find(categoryID);
            return timeSinceCreationMs >= category.MinLifetimeMs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IAudioObject SpawnAudioObject(Vector3 pos, Vector3 forward, Vector3 up, string friendlyName)
        {
            Debug.Assert(friendlyName != null);

            var audioObjectInternal = SpawnAudioObjectInternal(friendlyName);
            audioObjectInternal.Position = pos;
            audioObjectInternal.Forward = forward;
            audioObjectInternal.Up = up;
            audioObjectInternal.DespawnStatus = DespawnStatus.Active;
            audioObjectInternal.LastRequestedPositionTransform = audioObjectInternal.Position;
            audioObjectInternal.LastRequestedForwardTransform = audioObjectInternal.Forward;
            audioObjectInternal.LastRequestedUpTransform = audioObjectInternal.Up;
            audioObjectInternal.LastRequestedPositionFrame = mFrameNumber;
            audioObjectInternal.LastRequestedForwardFrame = mFrameNumber;
            audioObjectInternal.LastRequestedUpFrame = mFrameNumber;

            // Register the audio object with the sound engine.
            var gameObject = audioObjectInternal.WwiseComponent.GameObject;
            var gameObjectName = $"AudioObject_{gameObject}";
            var registered = mWwiseInterface.RegisterGameObject(gameObject, gameObjectName);
            if (registered == false)
            {
                ReleaseAudioObjectInternal(audioObjectInternal);
                return null;
            }

            RuntimeLog.Detail(this, $"Registered audio object '{audioObjectInternal}' with Wwise.");

            // Move the registered Audio Object to the correct spot.
            UpdateTransform(audioObjectInternal);

            // Add the object to the collection of registered objects.
            mRegisteredAudioObjects.Add(audioObjectInternal.ID, audioObjectInternal);
            mAllAudioObjectInterfaces.Add(audioObjectInternal);

            RuntimeLog.Detail(this, $"Added audio object '{audioObjectInternal}' to the dictionary of registered objects.");

            return audioObjectInternal;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IAudioObject SpawnAudioObject(Transform parent, string friendlyName)
        {
            Debug.Assert(parent != null);
            Debug.Assert(friendlyName != null);

            var audioObjectInternal = SpawnAudioObjectInternal(friendlyName);
            audioObjectInternal.DespawnStatus = DespawnStatus.Active;
            audioObjectInternal.LocalToWorldMatrix = Matrix4x4.identity;
            audioObjectInternal.Position = Vector3.zero;
            audioObjectInternal.Forward = Vector3.forward;
            audioObjectInternal.Up = Vector3.up;
            audioObjectInternal.LastRequestedPositionTransform = audioObjectInternal.Position;
            audioObjectInternal.LastRequestedForwardTransform = audioObjectInternal.Forward;
            audioObjectInternal.LastRequestedUpTransform = audioObjectInternal.Up;
            audioObjectInternal.LastRequestedPositionFrame = mFrameNumber;
            audioObjectInternal.LastRequestedForwardFrame = mFrameNumber;
            audioObjectInternal.LastRequestedUpFrame = mFrameNumber;
            audioObjectInternal.Parent = parent;

            // Register the audio object with the sound engine.
            var gameObject = audioObjectInternal.WwiseComponent.GameObject;
            var gameObjectName = $"AudioObject_{gameObject}";
            var registered = mWwiseInterface.RegisterGameObject(gameObject, gameObjectName);
            if (registered == false)
            {
                ReleaseAudioObjectInternal(audioObjectInternal);
                return null;
            }

            RuntimeLog.Detail(this, $"Registered audio object '{audioObjectInternal}' with Wwise.");

            // Move the registered Audio Object to the correct spot.
            UpdateTransform(audioObjectInternal);

            // Add the object to the collection of registered objects.
            mRegisteredAudioObjects.Add(audioObjectInternal.ID, audioObjectInternal);
            mAllAudioObjectInterfaces.Add(audioObjectInternal);

            RuntimeLog.Detail(this, $"Added audio object '{audioObjectInternal}' to the dictionary of registered objects.");

            return audioObjectInternal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FlagAudioObjectForDespawn(IAudioObject audioObject)
        {
            var audioObjFlaggedForDespawn = !mUnregisteredAudioObjectIDs.AppendOnce(audioObject.ID);
            AssertAndThrow.If(audioObjFlaggedForDespawn, $"Audio Object already flagged for despawn! ({audioObject.Name})");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadBank(string bankName)
        {
            mWwiseInterface.LoadBank(bankName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnloadBank(string bankName)
        {
            mWwiseInterface.UnloadBank(bankName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            // Ensure all registered objects have the matrix for the same frame as the client
            // has requested that otherwise even registered objects are not sure to have the
            // same matrix
            var updatingTransforms = mAudioObjectInternalPool.All;
            for (int i = updatingTransforms.Count, u = 0; u < i; ++u)
            {
                var audioObjectInternal = updatingTransforms[u];
                UpdateTransform(audioObjectInternal);
            }

            PostEventsRequestedThisFrame();

            for (var i = 0; i < mUnregisteredAudioObjectIDs.Count; ++i)
            {
                var audioObjectID = mUnregisteredAudioObjectIDs[i];
                var existInRegistered = mRegisteredAudioObjects.Remove(audioObjectID, out var audioObjectInternal);
                if (existInRegistered)
                {
                    AssertAndThrow.If(audioObjectInternal == null);
                    mUnregisteringAudioObjects.Add(audioObjectID, audioObjectInternal);
                    RemoveObjectFromRequestQueue(audioObjectInternal);
                }
            }

            if (mUnregisteredAudioObjectIDs.Count > 0)
            {
                mUnregisteredAudioObjectIDs.Clear();
            }

            UpdateQueuedRequests();
            UpdateUnregisteringAudioObjects();
            ++mFrameNumber;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplicationFocus(bool focused)
        {
            AndroidAudioRoutePoller.IsAppInFocus = focused;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Shutdown()
        {
            mEventSystem.Unsubscribe(kFocusChangedDelegate);
            mWwiseInterface.EventCallback -= OnWwiseEventCallback;
            AkCallbackManager.SetMonitoringCallback(AkMonitorErrorLevel.ErrorLevel_All, null);
#if DEBUG
            Application.lowMemory -= OnLowMemory;
#endif
            mWwiseInterface.UnregisterAkCallbackManagerEvent();
            mAudioSettings.VolumeOptions.ActionIfChanged -= OnOptionVolumeChanged;
            mAudioSettings.MasterAudioVolume.ActionIfChanged -= OnOptionMasterVolumeChanged;
            mAudioSettings.VolumeSfx.ActionIfChanged -= OnOptionSfxVolumeChanged;
            mAudioSettings.VolumeMusic.ActionIfChanged -= OnOptionMusicVolumeChanged;
            mAudioSettings.VolumeSpeech.ActionIfChanged -= OnOptionSpeechVolumeChanged;
            mSpawnPoolManager.Despawn(AudioObjectGlobal.Transform.Parent);
            mSpawnPoolManager.Despawn(AudioObject2D.Transform.Parent);
            mSpawnPoolManager.Despawn(AudioObjectNIS.Transform.Parent);
            mSpawnPoolManager.Despawn(AudioObjectMusic.Transform.Parent);
            mSpawnPoolManager.Despawn(Listener.Transform.Parent);
            mSpawnPoolManager.Despawn(AudioObjectAtListener.Transform.Parent);
            mSpawnPoolManager.Despawn(mDefaultListenerGameObject.transform.parent);
            mSpawnPoolManager.Despawn(mDefaultListenerGameObject);

            UnityEngine.Object.DestroyImmediate(kGameObjectAtOrigin);
            UnityEngine.Object.DestroyImmediate(kEmptyGameObjectPrefab);
            UnityEngine.Object.DestroyImmediate(mDefaultListenerGameObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConnectToAuthoringTool()
        {
            mWwiseInterface.ConnectToAuthoringTool();
            ReloadAudioEventConfigData();
        }

        public IEnumerable<IAudioObject> AllAudioObjects
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAllAudioObjectInterfaces;
        }

        public DictionaryExtensions.KeyIterator<WwiseShortID, AudioEventCategoryInfo> ActiveCategories
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mCategoryTracker.ActiveCategories;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReloadAudioEventConfigData()
        {
            LoadAudioEventProperties();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryFindAudioEventProperties(WwiseShortID eventID, IAudioObject audioObject, out AudioEventProperties audioEventProperties)
        {
            if (ProjectData.Events.Find(eventID) == null)
            {
                audioEventProperties = null;
                return false;
            }

            mAudioEventPropertiesQuery.Clear();
            PopulateEventPropertiesQuery(eventID, audioObject, mAudioEventPropertiesQuery);
            return mAudioEventPropertiesReader.TryFind(eventID, mAudioEventPropertiesQuery, out audioEventProperties);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryFindAudioEventCategory(WwiseShortID categoryID, out AudioEventCategory audioEventCategory)
        {
            return mAudioEventCategoriesReader.TryFind(categoryID, out audioEventCategory);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryFindAudioObjectForPlayingID(WwiseShortID playingID, out IAudioObject audioObject)
        {
            // First look into registered audio objects.
            if (mAudioObjectForPlayingID.TryGetValue(playingID, out var audioObjectInternal))
            {
                audioObject = audioObjectInternal;
                return true;
            }

            audioObject = null;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FindAudioObjectForPlayingID(WwiseShortID playingID, out IAudioObject audioObject)
        {
            // First look into registered audio objects.
            if (mAudioObjectForPlayingID.TryGetValue(playingID, out var audioObjectInternal))
            {
                audioObject = audioObjectInternal;
                return true;
            }

            const string msg = "Could not find audio object for playing id";
            AssertAndThrow.That(msg, playingID.String);
            audioObject = null;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AudioObjectExists(IAudioObject audioObject)
        {
            return (mUnregisteringAudioObjects.ContainsKey(audioObject.ID)
                    || mRegisteredAudioObjects.ContainsKey(audioObject.ID));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddEventToRequestQueue(WwiseShortID eventID, WwiseShortID externalSourceFileID, IAudioObject audioObject, Scratchpad<IAudioEventCallback> callbacks)
        {
            Debug.Assert(AudioObjectExists(audioObject));

            var audioObjectInternal = GetInternalObject(audioObject);
            var pendingRequest = mAudioObjectPendingRequests.Create();
            pendingRequest.Event = eventID;
            pendingRequest.ExternalSourceFileId = externalSourceFileID;
            pendingRequest.AudioObject = audioObjectInternal;
            pendingRequest.Callbacks = callbacks;

            // Add the event to a collection of events requested for this frame.
            // These requests will be posted to wwise on this frame.
            mEventsRequestedThisFrame.Add(pendingRequest);
            mAudioObjectHasRequestedEvents.Add(audioObjectInternal.ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DenyEventRequest(AudioEventRequest request, AudioEventRequestResult denialReason)
        {
            var audioTags    = mTempAudioTagCollection.Create();
            var requestStage = mAudioObjectPendingRequests.Remove(request)
                          || mQueuedEventRequests.Remove(request)
                          || mActiveEventRequests.Remove(request)
                ? AudioEventRequestStage.Post
                : AudioEventRequestStage.New;

            AssertAndThrow.If(requestStage == AudioEventRequestStage.New);

            if (mAudioEventProperties.TryFind(request.Event, out var projectEvent))
            {
                audioTags = projectEvent.Tags.ToList(audioTags);
            }

            var audioEventRequestResponse = new AudioEventRequestResponse();
            audioEventRequestResponse.RequestResult = denialReason;
            audioEventRequestResponse.RequestStage = requestStage;
            audioEventRequestResponse.AudioObject = request.AudioObject;
            audioEventRequestResponse.AudioTags = audioTags;
            AudioEventCallbackUtility.PushCallbacks(request.Callbacks, audioEventRequestResponse);

            request.Clear();
            mAudioEventRequests.Despawn(request);
        }

        /// <summary>
        /// Adds an audio event request to the queue.
        /// </summary>
        /// <param name="request"> The request for the audio system to post an event. </param>
        /// <param name="reason"> Why it could not be posted; it is denied for it when the queue is full. </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueueEventRequest(AudioEventRequest request, AudioEventRequestResult reason)
        {
            if (mQueuedEventRequests.Count >= mAudioSettings.MaxQueuedEvents)
            {
                DenyEventRequest(request, reason);
                return;
            }

            mQueuedEventRequests.Add(request);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleRequestedEvent(AudioEventRequest request)
        {
            var validationResult = ValidateAudioEventRequest(request, out var validationResultType);
            if (validationResult)
            {
                PostValidatedAudioEventRequest(request);
                return;
            }

            // If a request was rejected we need to respond to each callback with information
            // regarding the failed request.
            if (RequiresPlayNoKill(validationResultType))
            {
                QueueEventRequest(request, validationResultType);
                return;
            }

            if (RequiresPlayAndKill(validationResultType))
            {
                KillOldestAndPostEventRequest(request, validationResultType);
                return;
            }

            // Ignore this event.
            DenyEventRequest(request, validationResultType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RequiresPlayNoKill(AudioEventRequestResult result) => AudioEventRequestResult.PlayNoKill.HasFlag(result);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RequiresPlayAndKill(AudioEventRequestResult result) => AudioEventRequestResult.PlayAndKill.HasFlag(result);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RequiresPlay(AudioEventRequestResult result) => AudioEventRequestResult.Play.HasFlag(result);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryKillPlayingID(WwiseShortID playingID)
        {
            AssertAndThrow.If(mAudioObjectForPlayingID.TryGetValue(playingID, out _) == false);
            AssertAndThrow.If(mWwiseInterface.StopPlayingID(playingID, Durations.ZeroFade) != true);
            mAudioObjectForPlayingID.Remove(playingID);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasCategoryMinLifetimeElapsed(AudioEventCategory category)
        {
            var timeSinceCreation = QueryCategoryAge(category.ID);
            var timeSinceCreationMs = (int)timeSinceCreation.TotalMilliseconds;
            return timeSinceCreationMs >= category.MinLifetimeMs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryKillEvents(AudioEventCategory category)
        {
            if (HasCategoryMinLifetimeElapsed(category) == false)
            {
                return false;
            }

            var playingIDs = mTempPlayingIDPool.Create();
            mCategoryTracker.GetPlayingIDsInCategory(category.ID, playingIDs);
            bool result = KillEvents(playingIDs);
            mTempPlayingIDPool.Despawn(playingIDs);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryKillEventsInSibling(AudioEventCategory category)
        {
            if (category.SiblingID == WwiseShortID.None)
            {
                return false;
            }

            if (HasCategoryMinLifetimeElapsed(category) == false)
            {
                return false;
            }

            var playingIDs = mTempPlayingIDPool.Create();
            mCategoryTracker.GetPlayingIDsInCategory(category.SiblingID, playingIDs);
            var result = KillEvents(playingIDs);
            mTempPlayingIDPool.Despawn(playingIDs);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool KillEvents(Collection<WwiseShortID> playingIDs)
        {
            if (playingIDs.Count == 0)
            {
                // Consider this a success case since we'll be re-trying this
                // request until a category finishes playing. Returning false would postpone that.
                return true;
            }

            AssertAndThrow.If(TryKillPlayingID(playingIDs[0]) == false);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KillOldestAndPostEventRequest(AudioEventRequest request, AudioEventRequestResult result)
        {
            AssertAndThrow.If(AudioEventRequestResult.PlayAndKill.HasFlag(result) == false);
            var oldestPlayingID = mCategoryTracker.GetOldestPlayingIDInCategory(request.CategoryID);
            RuntimeLog.Detail(nameof(AudioService), $"Killing oldest playing instance of id '{oldestPlayingID}'");
            mWwiseInterface.StopPlayingID(oldestPlayingID);
            PostValidatedAudioEventRequest(request);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PostEventsRequestedThisFrame()
        {
            var maxDequeueCount = mAudioSettings.MaxEventRequestsPerFrame;
            var requestCount = mEventsRequestedThisFrame.Count;
            var loopCount = Math.Min(requestCount, maxDequeueCount);
            RuntimeLog.Detail(this, $"Handling {loopCount} requests this frame");
            for (var i = 0; i < loopCount; ++i)
            {
                var request = mEventsRequestedThisFrame[i];
                HandleRequestedEvent(request);
            }

            mEventsRequestedThisFrame.RemoveAtRange(0, loopCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateQueuedRequests()
        {
            var queuedEvents                 = mQueuedEventRequests;
            var eventsStillQueued            = mEventsStillQueued;
            eventsStillQueued.Clear();
            var numClientsAllowingReplays = 0;

            mEventsToDequeueThisFrame.Clear();

            var numQueuedOperations = Math.Min(kMaxNumEventsToDequeuePerFrame, queuedEvents.Count);
            while (numQueuedOperations > 0)
            {
                var request = queuedEvents[0];
                queuedEvents.RemoveAt(0);

                // Validate the request again. If successful, post it.
                // Otherwise, check to see what to do with the request.
                // Zero out the current playing ID since we may have posted
                // this event request with no updated playing ID.
                request.PlayingID = WwiseShortID.None;
                var success = ValidateAudioEventRequest(request, out var response);
                if (success)
                {
                    mEventsToDequeueThisFrame.Add(request);
                    --numQueuedOperations;
                    continue;
                }

                var shouldRetry = response == AudioEventRequestResult.KillOldestPlayingID;
                shouldRetry |= response == AudioEventRequestResult.SiblingExists;
                shouldRetry |= response == AudioEventRequestResult.TooManyEventsInCategory;
                shouldRetry &= numQueuedOperations <= kMaxNumEventsToDequeuePerFrame;
                shouldRetry &= mWwiseInterface.CanPostQueuedRequests(request.AudioObject.ID);
                if (shouldRetry)
                {
                    // We're unable to post the request. Put it back on the queue.
                    // Save it for just one last frame. If it doesn't succeed
                    // on the next frame, just ignore it and notify the client.
                    eventsStillQueued.Add(request);
                    --numQueuedOperations;
                    ++numClientsAllowingReplays;
                    continue;
                }

                // The oldest request is never allowed to fail twice.
                DenyEventRequest(request, response);
                --numQueuedOperations;
            }

            RuntimeLog.Detail(this, $"Re-queued '{numClientsAllowingReplays}' post-event requests this frame.");

            // Handle this in a second loop so that we can make use of the fact
            // that we know by then which event requests were actually invalid.
            for (var i = 0; i < mEventsToDequeueThisFrame.Count; ++i)
            {
                var request = mEventsToDequeueThisFrame[i];
                PostValidatedAudioEventRequest(request);
            }

            // At this point, our internal event request queue is still
            // in a valid state. 'eventsStillQueued' actually contains the active event
            // requests, so just swap it out with the queued events to finish off.
            eventsStillQueued.AddRange(queuedEvents);
            mQueuedEventRequests      = eventsStillQueued;
            mEventsStillQueued        = queuedEvents;
            RuntimeLog.Detail(this, $"Post Queued Events. Still Queued: {eventsStillQueued.Count} | Active: {queuedEvents.Count}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RemoveCallbackFromRequestCollection(IAudioEventCallback callback, Collection<AudioEventRequest> requests)
        {
            var found = false;
            var iterCount = requests.Count;
            int iIndex;
            for (iIndex = iterCount - 1; iIndex >= 0; --iIndex)
            {
                var request = requests[iIndex];
                var requestCallbacks = request.Callbacks;
                var jIndex = requestCallbacks.Count - 1;
                for (; jIndex >= 0; --jIndex)
                {
                    if (requestCallbacks[jIndex] != callback)
                    {
                        continue;
                    }

                    found = true;
                    requestCallbacks.RemoveAt(jIndex);
                    if (requestCallbacks.Count == 0)
                    {
                        ReleaseRequests(requests);
                        return true;
                    }

                    break;
                }
            }

            return found;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void ReleaseRequests(Collection<AudioEventRequest> requests) 
        {
            for (var i = requests.Count - 1; i >= 0; --i)
            {
                var request = requests[i];
                if (request.Callbacks.Count != 0)
                {
                    continue;
                }

                requests.RemoveAt(i);
                request.Clear();
                mAudioEventRequests.Despawn(request);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveEventFromRequestQueue(WwiseShortID eventID, AudioObjectInternal audioObjectInternal)
        {
            mRequestsAudioObjectID = audioObjectInternal.ID;
            mAudioObjectPendingRequests.RemoveIf(audioObjectInternal.ID, IsRequestFromAudioObject, AbandonCallbacks, eventID);
            mQueuedEventRequests.RemoveIf(request => IsRequestFromAudioObject(request.AudioObject.ID) && request.Event == eventID);
            mActiveEventRequests.RemoveIf(request => IsRequestFromAudioObject(request.AudioObject.ID) && request.Event == eventID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveObjectFromRequestQueue(AudioObjectInternal audioObjectInternal)
        {
            mRequestsAudioObjectID = audioObjectInternal.ID;
            mAudioObjectHasRequestedEvents.Remove(audioObjectInternal.ID);
            mAudioObjectPendingRequests.RemoveIf(audioObjectInternal.ID, IsRequestFromAudioObject, request => request.Callbacks.Clear());
            mQueuedEventRequests.RemoveIf(request => IsRequestFromAudioObject(request.AudioObject.ID));
            mActiveEventRequests.RemoveIf(request => IsRequestFromAudioObject(request.AudioObject.ID));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PostValidatedAudioEventRequest(AudioEventRequest request)
        {
            var position = new AkSoundPosition(request.AudioObject.WwiseComponent.GameObject.GetPosition(), request.AudioObject.Forward);
            var playingID = mWwiseInterface.PostEvent(request.Event, request.AudioObject.WwiseComponent.GameObject, (int)LifetimeType.Destroyable, position, request.ExternalSourceFileId);
            request.PlayingID = playingID;
            mCategoryTracker.AddPlayingID(playingID, request.CategoryID);
            AssertAndThrow.If(mAudioObjectForPlayingID.TryGetValue(playingID, out var requestAudioObject),
                $"Couldn't find playing id in our references. ({playingID} - '{requestAudioObject}')");
            mAudioObjectForPlayingID.Add(playingID, request.AudioObject);
            SetupCallbacksForPostedAudioEventRequest(playingID, request);
            mActiveEventRequests.Add(request);
            RuntimeLog.Detail(this, $"Posted Event '{request.Event}' to Wwise! PlayingID: {request.PlayingID}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OverridesCategoryLimit(WwiseProjectEvent projectEvent)
        {
            var tagKeyLimitEvents = mKeyValues.OverrideLimitTagKey;
            return projectEvent.Tags.HasKey(tagKeyLimitEvents);
        }

        /// <summary>
        /// Validates that a Post Event action is permitted to succeed.
        /// If this function fails, either retry the request on the next frame,
        /// or ignore the request and notify the client.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateAudioEventRequest(AudioEventRequest request, out AudioEventRequestResult result)
        {
            AssertAndThrow.If(request.Callbacks.Count > kExpectedMaxCallbacks);
            result              = AudioEventRequestResult.PlayNoKill;
            var audioObject     = request.AudioObject;
            var projectEvent    = ProjectData.Events.Find(request.Event);
            var queuedForDespawn = mUnregisteredAudioObjectIDs.Contains(audioObject.ID);
            
            if (queuedForDespawn)
            {
                result = AudioEventRequestResult.AudioObjectQueuedForDespawn;
                return false;
            }

            var objectDeleted = mAudioObjectInternalPool.Contains(audioObject) == false;
            if (objectDeleted)
            {
                result = AudioEventRequestResult.AudioObjectDespawned;
                return false;
            }

            mWwiseInterface.GetPlayingIDsFromGameObject(audioObject.WwiseComponent.GameObject, mTempPlayingIDs);
            if (mTempPlayingIDs.Count >= mAudioSettings.MaxPlayingEventsOnAudioObject)
            {
                result = AudioEventRequestResult.AudioObjectHasMaxPostedIDs;
                return false;
            }

            if (projectEvent == null)
            {
                result = AudioEventRequestResult.EventInvalid;
                RuntimeLog.Warning($"Posted event '{request.Event}' is not valid. Have you exported the PC platform from your authoring tool?");
                return false;
            }

            var aoSphereCollider = GetProxyObject(audioObject).GetCollider<SphereCollider>();
            if (aoSphereCollider == null)
            {
                result = AudioEventRequestResult.AudioObjectHasNoRadius;
                return false;
            }

            var categoryID = request.CategoryID;

            if (categoryID == WwiseShortID.None)
            {
                result = AudioEventRequestResult.CategoryNotFound;
                return false;
            }

            var category = ProjectData.EventCategories.Find(categoryID);
            if (category == null)
            {
                result = AudioEventRequestResult.CategoryNotFound;
                return false;
            }

            if (category.IsGroup())
            {
                result = AudioEventRequestResult.DirectCategoryGroupPost;
                return false;
            }

            var overridesLimit = OverridesCategoryLimit(projectEvent);
            var isCategoryMinLifetimeElapsed = HasCategoryMinLifetimeElapsed(category);
            var numEventsInCategory = mCategoryTracker.GetNumEventsInCategory(category.ID);
            var numEventsInSibling = mCategoryTracker.GetNumEventsInCategory(category.SiblingID);
            var siblingIsPlaying = numEventsInSibling > 0;

            // Under certain conditions, kill events in the sibling category.
            if (siblingIsPlaying && numEventsInSibling >= category.MaxEventsInSibling)
            {
                if (isCategoryMinLifetimeElapsed)
                {
                    // Kill playing events from sibling categories if there are too many.
                    result = AudioEventRequestResult.TooManyEventsInSibling;
                    return false;
                }

                if (overridesLimit)
                {
                    // If this event overrides the sibling category's limits,
                    // then query to see if we posted the oldest event. If so,
                    // post the new event. Otherwise, just remove the event.
                    if (mCategoryTracker.IsOldestInCategory(category.SiblingID, request.PlayingID))
                    {
                        result = AudioEventRequestResult.CanPost;
                    }
                    else
                    {
                        result = AudioEventRequestResult.TooManyEventsInSibling;
                        return false;
                    }
                }
                else
                {
                    result = AudioEventRequestResult.TooManyEventsInSibling;
                    return false;
                }
            }

            var instancesExceedLimit = numEventsInCategory >= category.MaxEvents;
            if (siblingIsPlaying == false && instancesExceedLimit)
            {
                // If this event overrides the limit, then kill the oldest event in the category.
                if (overridesLimit)
                {
                    result = AudioEventRequestResult.PlayAndKill;
                    return false;
                }

                result = isCategoryMinLifetimeElapsed
                    ? AudioEventRequestResult.KillOldestPlayingID
                    : AudioEventRequestResult.TooManyEventsInCategory;

                return false;
            }
            
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryAssignCategory(AudioEventRequest request)
        {
            mAudioEventPropertiesQuery.Clear();
            var projectEvent = ProjectData.Events.Find(request.Event);
            if (projectEvent == null)
            {
                RuntimeLog.Warning($"Event '{request.Event}' does not exist in Project Events.");
                return false;
            }

            request.CategoryID = projectEvent.CategoryID;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetupCallbacksForPostedAudioEventRequest(WwiseShortID playingID, AudioEventRequest request)
        {
            var requestCallbacks = request.Callbacks;
            for (var i = 0; i < requestCallbacks.Count; ++i)
            {
                var callback = requestCallbacks[i];
                var akCallbackData = mMainAkCallback.Create();
                akCallbackData.Event = request.Event;
                akCallbackData.PlayingID = playingID;
                akCallbackData.AudioObject = request.AudioObject;
                akCallbackData.AudioEventCallback = callback;
                mWwiseInterface.AddAkCallbackManagerHandler(playingID, mAkCallbackManagerCallbacks, akCallbackData);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AudioObjectInternal GetInternalObject(IAudioObject audioObject)
        {
            AssertAndThrow.If(mAllAudioObjects.TryGetValue(audioObject.ID, out var audioObjectInternal) == false,
                $"Could not find registered audio object '{audioObject.Name}'.");
            
            return audioObjectInternal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private GameObject GetProxyObject(IAudioObject audioObject)
        {
            return GetInternalObject(audioObject).Transform.Parent.gameObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AudioObjectInternal SpawnAudioObjectInternal(string friendlyName)
        {
            Debug.Assert(friendlyName != null);
            
            if (mAudioObjectInternalPool.Count + 1 <= mAudioObjectInternalPool.ReservedBlockSize)
            {
                RuntimeLog.Detail(this, $"Increasing number of pooled Audio Objects to '{mAudioObjectInternalPool.Count + 1}'");
            }
            
            var audioObjectInternal = mAudioObjectInternalPool.Spawn();
            AssertAndThrow.If(audioObjectInternal == null);

            // Create a proxy object to hold the radius collider and hook it
            // up to the game.
            var proxyObject = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject;
            proxyObject.name = $"AudioObjectProxy_{audioObjectInternal.ID}_{friendlyName}";
            SceneManager.MoveGameObjectToScene(proxyObject, SceneManager.GetSceneByName(mPoolScene));

            var collider = proxyObject.GetOrAddCollider<SphereCollider>();
            collider.radius = mAudioSettings.MaxDistance;

            // Link ProxyObject to the WwiseComponent's transform;
            audioObjectInternal.Transform.SetParent(proxyObject.transform, false);
            audioObjectInternal.WwiseComponent.GameObject.name = $"AudioObject_{friendlyName}({audioObjectInternal.WwiseComponent.GameObject})";
            AssertAndThrow.If(mAllAudioObjects.TryGetValue(audioObjectInternal.ID, out _), $"Object found in all objects already! ({audioObjectInternal})");
            mAllAudioObjects.Add(audioObjectInternal.ID, audioObjectInternal);
            RuntimeLog.Detail(this, $"Spawned audio object '{audioObjectInternal}");

            return audioObjectInternal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DespawnAudioObjectInternal(AudioObjectInternal audioObjectInternal)
        {
            AssertAndThrow.If(mUnregisteredAudioObjectIDs.Contains(audioObjectInternal.ID),
                $"Object is already on the list of unregistered objects. ({audioObjectInternal})");
            FlagAudioObjectForDespawn(audioObjectInternal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTransform(AudioObjectInternal audioObjectInternal)
        {
            AssertAndThrow.If(audioObjectInternal.DespawnStatus != DespawnStatus.Active,
                $"Trying to update despawned object '{audioObjectInternal}'");
            
            var wwiseObject = audioObjectInternal.WwiseComponent;
            var parent      = audioObjectInternal.Transform.Parent;
            wwiseObject.SetActive(true);
            if (audioObjectInternal.FollowListener)
            {
                audioObjectInternal.Position = Listener.Position;
            }

            // An object spawned under a transform follows it: its Position is relative to that transform.
            var followsParent = audioObjectInternal.Parent != null;
            var wasPositionRequested = (audioObjectInternal.LastRequestedPositionFrame == mFrameNumber);
            if (wasPositionRequested || followsParent)
            {
                var currentPosition = wwiseObject.GameObject.GetPosition();
                var position = followsParent ? audioObjectInternal.Parent.TransformPoint(audioObjectInternal.Position) : audioObjectInternal.Position;
                if (currentPosition != position)
                {
                    parent.SetPositionAndRotation(position, Quaternion.identity);
                    audioObjectInternal.LastRequestedPositionTransform = audioObjectInternal.Position;
                    RuntimeLog.Detail(this, $"Set position to '{audioObjectInternal.Position}' for '{audioObjectInternal}'");
                }
            }

            var wasForwardRequested = (audioObjectInternal.LastRequestedForwardFrame == mFrameNumber);
            var wasUpRequested = audioObjectInternal.LastRequestedUpFrame == mFrameNumber;
            if (wasForwardRequested || wasUpRequested)
            {
                var forward = wasForwardRequested ? audioObjectInternal.Forward : audioObjectInternal.LastRequestedForwardTransform;
                var up = wasUpRequested ? audioObjectInternal.Up : audioObjectInternal.LastRequestedUpTransform;

                if ((forward != parent.forward) 
                    || (up != parent.up))
                {
                    parent.SetPositionAndRotation(wwiseObject.GameObject.transform.position, Quaternion.LookRotation(forward, up));
                    audioObjectInternal.LastRequestedForwardTransform = wasForwardRequested ? forward : audioObjectInternal.LastRequestedForwardTransform;
                    audioObjectInternal.LastRequestedUpTransform = wasUpRequested ? up : audioObjectInternal.LastRequestedUpTransform;
                    RuntimeLog.Detail(this, $"Set forward to '{forward}' and up to '{up}' for '{audioObjectInternal}'");
                }
            }

            if (wasPositionRequested)
            {
                audioObjectInternal.Position = audioObjectInternal.LastRequestedPositionTransform;
            }

            if (wasForwardRequested || wasUpRequested)
            {
                audioObjectInternal.Forward = (wasForwardRequested) ? audioObjectInternal.LastRequestedForwardTransform : parent.forward;
                audioObjectInternal.Up = (wasUpRequested) ? audioObjectInternal.LastRequestedUpTransform : parent.up;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AudioTag FindEventPropertiesAudioTag(WwiseShortID eventID, WwiseShortID tagKey, IAudioObject audioObject)
        {
            mAudioEventPropertiesQuery.Clear();
            PopulateEventPropertiesQuery(eventID, audioObject, mAudioEventPropertiesQuery);
            mAudioEventPropertiesReader.TryFind(eventID, mAudioEventPropertiesQuery, out var eventProperties);
            return eventProperties[tagKey];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PopulateEventPropertiesQuery(WwiseShortID eventID, IAudioObject audioObject, AudioTagCollection query)
        {
            query.Clear();
            var internalAudioObject = GetInternalObject(audioObject);
            var wwiseObject = internalAudioObject.WwiseComponent.GameObject;
            var externalMetaData = ExternalSourcesMetadata.AudioObjects;
            for (var i = externalMetaData.Count; i > 0;)
            {
                var currentExternalSourceMetaData = externalMetaData[--i];
                var audioObjectKey = currentExternalSourceMetaData.AudioObjectKey;
                if (audioObjectKey.ID == wwiseObject)
                {
                    query.Overwrite((currentExternalSourceMetaData.KeyValues));
                    break;
                }
            }

            // If an object has no external sources metadata, simply populate it using the key-values.
            if (query.Count == 0)
            {
                query.Overwrite(mKeyValues.Data);
            }

            var audioEventCategoryKey = mKeyValues.AudioEventCategoryIDKey;
            var audioEventCategory = mAudioEventCategoriesReader.Find(ProjectData.Events.Find(eventID).CategoryID);
            AssertAndThrow.If(audioEventCategory == null);

            query.Push(audioEventCategoryKey, audioEventCategory.ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadAudioEventProperties()
        {
            mAudioEventPropertiesFilename = mAudioSettings.AudioEventPropertiesDBFilename;
            var audioEventPropertiesFilename = Path.ExpandWithStreamingAssets(mAudioEventPropertiesFilename);
            mAudioEventPropertiesReader.LoadIfNotLoaded(audioEventPropertiesFilename);
            mAudioEventProperties.Database.LoadFromReader(audioEventPropertiesFilename, mAudioEventPropertiesReader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadKeyValues()
        {
            mKeyValuesFilename = mAudioSettings.KeyValuesDBFilename;
            var keyValuesDbFilename = Path.ExpandWithStreamingAssets(mKeyValuesFilename);
            mKeyValuesReader.LoadIfNotLoaded(keyValuesDbFilename);
            mKeyValues = mKeyValuesReader.KeyValues;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMonitorCallback(AkMonitorErrorCode errorCode, AkMonitorErrorLevel errorLevel, uint playingID, ulong gameObjID, string msg)
        {
            if (AudioLog.LoggingEnabled.Value == true)
            {
                AudioLog.Warning($"Monitor Callback: ({errorCode}/{errorLevel}/'{playingID}'/'{gameObjID}') - {msg})");
                if (Application.isEditor == false)
                {
                    GenerateVerboseAudioDiagnostics("Audio Monitor Callback");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOptionVolumeChanged(ConfigFloatVar option)
        {
            switch (option.Name)
            {
                case "Volume_Master":
                    OnOptionMasterVolumeChanged();
                    break;
                case "Volume_SFX":
                    OnOptionSfxVolumeChanged();
                    break;
                case "Volume_Music":
                    OnOptionMusicVolumeChanged();
                    break;
                case "Volume_Speech":
                    OnOptionSpeechVolumeChanged();
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOptionMasterVolumeChanged()
        {
            var linearVolumeLevel = mOptionsVolumeMaster.Value;
            var dbVolumeLevel = AudioExtensions.DbFromLinearVolumeLevel(linearVolumeLevel);
            mWwiseInterface.SetRtpc(mAudioSettings.VolumeMasterEventID, dbVolumeLevel, Durations.ZeroFade);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOptionSfxVolumeChanged()
        {
            var linearVolumeLevel = mOptionsVolumeSfx.Value;
            var dbVolumeLevel = AudioExtensions.DbFromLinearVolumeLevel(linearVolumeLevel);
            mWwiseInterface.SetRtpc(mAudioSettings.VolumeSfxEventID, dbVolumeLevel, Durations.ZeroFade);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOptionMusicVolumeChanged()
        {
            var linearVolumeLevel = mOptionsVolumeMusic.Value;
            var dbVolumeLevel = AudioExtensions.DbFromLinearVolumeLevel(linearVolumeLevel);
            mWwiseInterface.SetRtpc(mAudioSettings.VolumeMusicEventID, dbVolumeLevel, Durations.ZeroFade);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOptionSpeechVolumeChanged()
        {
            var linearVolumeLevel = mOptionsVolumeSpeech.Value;
            var dbVolumeLevel = AudioExtensions.DbFromLinearVolumeLevel(linearVolumeLevel);
            mWwiseInterface.SetRtpc(mAudioSettings.VolumeSpeechEventID, dbVolumeLevel, Durations.ZeroFade);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckHasProxyObject(IAudioObject audioObject)
        {
            var proxyObject = GetProxyObject(audioObject);
            if (proxyObject != null)
            {
                RuntimeLog.Detail(this, $"Audio Object '{audioObject.Name}' has proxy '{proxyObject.name}'");
            }
            else
            {
                RuntimeLog.Warning($"Audio Object '{audioObject.Name}' does not have a proxy!");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioServiceSettings>.Bind(AudioServiceSettings service)
        {
            mAudioSettings = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioServiceSettings>.Unbind(AudioServiceSettings service)
        {
            mAudioSettings = null;
        }           

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<WwiseProjectDataService>.Bind(WwiseProjectDataService service)
        {
            ProjectData = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<WwiseProjectDataService>.Unbind(WwiseProjectDataService service)
        {
            ProjectData = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ExternalAudioSourcesMetadataService>.Bind(ExternalAudioSourcesMetadataService service)
        {
            ExternalSourcesMetadata = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ExternalAudioSourcesMetadataService>.Unbind(ExternalAudioSourcesMetadataService service)
        {
            ExternalSourcesMetadata = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<WwiseNameService>.Bind(WwiseNameService service)
        {
            NameService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<WwiseNameService>.Unbind(WwiseNameService service)
        {
            NameService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<WwiseInterface>.Bind(WwiseInterface service)
        {
            mWwiseInterface = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<WwiseInterface>.Unbind(WwiseInterface service)
        {
            mWwiseInterface = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioDatabaseKeyValuesReader>.Bind(IAudioDatabaseKeyValuesReader service)
        {
            mKeyValuesReader = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioDatabaseKeyValuesReader>.Unbind(IAudioDatabaseKeyValuesReader service)
        {
            mKeyValuesReader = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioDatabaseReader<AudioEventProperties>>.Bind(IAudioDatabaseReader<AudioEventProperties> service)
        {
            mAudioEventPropertiesReader = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioDatabaseReader<AudioEventProperties>>.Unbind(IAudioDatabaseReader<AudioEventProperties> service)
        {
            mAudioEventPropertiesReader = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioDatabaseReader<AudioEventCategory>>.Bind(IAudioDatabaseReader<AudioEventCategory> service)
        {
            mAudioEventCategoriesReader = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioDatabaseReader<AudioEventCategory>>.Unbind(IAudioDatabaseReader<AudioEventCategory> service)
        {
            mAudioEventCategoriesReader = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Bind(IEventSystem service)
        {
            mEventSystem = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Unbind(IEventSystem service)
        {
            mEventSystem = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.SetUp()
        {
#if DEBUG
            AkCallbackManager.SetMonitoringCallback(AkMonitorErrorLevel.ErrorLevel_All, OnMonitorCallback);
            Application.lowMemory += OnLowMemory;
#endif

            mSpawnPoolManager = ServiceFacade.Get<SpawnPoolManager>();
            mLanguagePackFileId = ServiceFacade.Get<ILanguagePackService>().AssetPackFileId;
            ScenePlayer.SceneSettings.AudioPrefab.Init(mSpawnPoolManager, 0);
            mWwiseInterface.ConnectToAuthoringTool();
            mWwiseInterface.RegisterAkCallbackManagerEvent();
            mWwiseInterface.EventCallback += OnWwiseEventCallback;

            // Since this is happening at startup, make sure it's bulletproof and
            // we can find the key values name.
            mOptionsVolumeMaster = mAudioSettings.MasterAudioVolume;
            mOptionsVolumeMusic = mAudioSettings.VolumeMusic;
            mOptionsVolumeSfx = mAudioSettings.VolumeSfx;
            mOptionsVolumeSpeech = mAudioSettings.VolumeSpeech;
            LoadKeyValues();

            mActiveEventRequests.Clear();

            mAudioObjectInternalPool.Init(() => new AudioObjectInternal(this), 0, kInitialNumAudioObjects);
            mRegisteredAudioObjects.EnsureCapacity(kInitialNumAudioObjects);
            mAllAudioObjects.EnsureCapacity(kInitialTotalNumAudioObjects);
            mAudioObjectHasRequestedEvents.EnsureCapacity(kInitialNumAudioObjects);

            mUnregisteringAudioObjects.EnsureCapacity(kInitialNumUnregisteringAudioObjects);
            mAllAudioObjectInterfaces.EnsureCapacity(kInitialTotalNumAudioObjects);
            mAudioObjectForPlayingID.EnsureCapacity(kInitialNumAudioEvents);
            mUnregisteredAudioObjectIDs.EnsureCapacity(kInitialNumUnregisteringAudioObjects);
            mEventsRequestedThisFrame.EnsureCapacity(kInitialNumAudioObjects * kInitialNumAudioEventsPerObject);
            mQueuedEventRequests.EnsureCapacity(kInitialNumAudioEvents);
            mActiveEventRequests.EnsureCapacity(kInitialNumAudioEvents);
            mAllAudioObjects.EnsureCapacity(kInitialTotalNumAudioObjects);

            // Create scene to despawn in use audio objects there instead of the persistant scene
            mPoolScene = PoolSceneDescriptors.kPersistentAudioObjectPool;
            SceneManager.CreateScene(mPoolScene);

            mCategoryTracker.Init(kInitialNumCategories);

            {
                // Create a global false audio object.
                var wwiseObject = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject;
                wwiseObject.name = kAudioObjectGlobalName;
                wwiseObject.transform.SetParent(kGameObjectAtOrigin.transform, false);
                var parentTransform = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject.transform;
                parentTransform.gameObject.name = kAudioObjectGlobalName;
                wwiseObject.AddComponent<global::AkAudioListener>();
                AudioObjectGlobal = wwiseObject.AddComponent<AudioObjectUnity>();
                wwiseObject.transform.SetParent(parentTransform, false);
                RuntimeLog.Detail(this, $"Global AK listener has game object '{AudioObjectGlobal}'");
            }

            {
                // Create a 2D false audio object.
                var wwiseObject = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject;
                wwiseObject.name = kAudioObject2DName;
                wwiseObject.transform.SetParent(kGameObjectAtOrigin.transform, false);
                AudioObject2D                   = wwiseObject.AddComponent<AudioObjectUnity>();
                var parentTransform = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject.transform;
                parentTransform.gameObject.name = kAudioObject2DName;
                wwiseObject.transform.SetParent(parentTransform, false);
                RuntimeLog.Detail(this, $"2D Listener has game object '{AudioObject2D}'");
            }

            {
                // Create a NIS Wwise object
                var wwiseObject = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject;
                wwiseObject.SetActive(true);
                wwiseObject.name = kAudioObjectNISName;
                wwiseObject.transform.SetParent(kGameObjectAtOrigin.transform, false);
                AudioObjectNIS                  = wwiseObject.AddComponent<AudioObjectUnity>();
                var parentTransform = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject.transform;
                parentTransform.gameObject.name = kAudioObjectNISName;
                wwiseObject.transform.SetParent(parentTransform, false);
                RuntimeLog.Detail(this, $"2D Listener has game object '{AudioObjectNIS}'");
            }

            {
                // Create interface for music object to play on
                var wwiseObject = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject;
                wwiseObject.SetActive(true);
                wwiseObject.name = kAudioObjectMusicName;
                wwiseObject.transform.SetParent(kGameObjectAtOrigin.transform, false);
                AudioObjectMusic               = wwiseObject.AddComponent<AudioObjectUnity>();
                var parentTransform = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject.transform;
                parentTransform.gameObject.name = kAudioObjectMusicName;
                wwiseObject.transform.SetParent(parentTransform, false);
                RuntimeLog.Detail(this, $"MUSIC has game object '{AudioObjectMusic}'");
            }

            {
                mDefaultListenerGameObject = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject;
                mDefaultListenerGameObject.name = kDefaultListenerName;
                SceneManager.MoveGameObjectToScene(mDefaultListenerGameObject, SceneManager.GetSceneByName(mPoolScene));
                var parentTransform = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject.transform;
                parentTransform.name = kDefaultListenerName;
                mDefaultListenerGameObject.AddComponent<global::AkAudioListener>();
                mDefaultListenerGameObject.AddComponent<AudioObjectUnity>();
                mDefaultListenerGameObject.transform.SetParent(parentTransform, false);
            }

            {
                // Create an audio object to attach at the game's camera.
                var gameObject = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject;
                gameObject.name = kAudioObjectAtListenerName;
                var parentTransform = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject.transform;
                parentTransform.gameObject.name = kAudioObjectAtListenerName;
                AudioObjectAtListener = gameObject.AddComponent<AudioObjectUnity>();
                gameObject.transform.SetParent(parentTransform, false);
            }

            {
                // Create listener and attach to Audio Object at Listener
                var wwiseObject = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject;
                wwiseObject.name = kDefaultListenerName;
                var parentTransform = mSpawnPoolManager.Spawn(kEmptyGameObjectPrefab).gameObject.transform;
                parentTransform.gameObject.name = kDefaultListenerName;
                wwiseObject.AddComponent<global::AkAudioListener>();
                AudioObjectBase wwiseRuntimeListener = wwiseObject.AddComponent<AudioObjectUnity>();
                wwiseObject.transform.SetParent(parentTransform, false);
                AudioObject2D.Transform.SetPositionAndRotation(AudioObjectAtListener.Position, Quaternion.identity);
                AudioObjectAtListener.Transform.SetParent(wwiseObject.transform, false);
                Listener = wwiseRuntimeListener;
            }

            mOptionsVolumeMaster.ActionIfChanged += OnOptionMasterVolumeChanged;
            mOptionsVolumeSfx.ActionIfChanged += OnOptionSfxVolumeChanged;
            mOptionsVolumeMusic.ActionIfChanged += OnOptionMusicVolumeChanged;
            mOptionsVolumeSpeech.ActionIfChanged += OnOptionSpeechVolumeChanged;
            mAudioSettings.VolumeOptions.ActionIfChanged += OnOptionVolumeChanged;

            // We always need to reload our key-values db since Subscenes can load / unload at runtime.
            if (ServiceFacade.TryGet(out IBuildMonitorService buildMonitorService) == false)
            {
                RuntimeLog.Warning("Can't find IBuildMonitorService. Will never reload Key Values, this may cause unpredicted behaviors at runtime.");
            }
            else
            {
                buildMonitorService.BatchOnBuildCompleted += LoadKeyValues;
            }

            mEventSystem.Subscribe(kFocusChangedDelegate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.TearDown()
        {
            Shutdown();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnApplicationFocusChanged(ApplicationFocusChangedEvent ev)
        {
            AndroidAudioRoutePoller.IsAppInFocus = (ev.HasFocus == ApplicationFocusChangedEvent.FocusType.HasFocus);
        }
    }
}
