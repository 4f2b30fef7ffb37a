/*
 * Keeps local state beside the sound engine: bank names whose load succeeded, engine IDs of game
 * objects registered through this instance, per-playing-ID handler lists and an on/off gate for
 * callbacks. The registered-ID set decides CanPostQueuedRequests. Every PostEvent hands the engine
 * the same flags and delegate, so its callbacks come back to OnEngineCallback. There the handlers
 * added for that playing ID run first and EventCallback is raised after them. The settings must be
 * bound through IUse before ConnectToAuthoringTool reads the address and port from them.
 */
using System;
using System.Collections.Generic;
using Carbon.Core.Collections;
using Carbon.Core.Services;
using LitJson;
using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The audio service's way to the sound engine. While connected to the authoring tool it also sends the engine
    /// calls that WAAPI mirrors (game objects, posts, positions) there.
    /// </summary>
    public class WwiseInterface : IUse<AudioServiceSettings>
    {
        /// <summary>
        /// The flags every post asks for, so OnEngineCallback gets end-of-event and duration
        /// callbacks for posted events.
        /// </summary>
        private const uint kCallbackFlags = (uint)(AkCallbackType.AK_EndOfEvent | AkCallbackType.AK_Duration);

        /// <summary>
        /// Handlers per playing ID, each paired with the data it is called with. A list exists from
        /// the first AddAkCallbackManagerHandler for that ID until the ID's end-of-event callback
        /// removes it.
        /// </summary>
        private readonly Dictionary<uint, List<(Action<AkCallbackType, AkEventCallbackInfo, AudioEventCallbackData> Handler, AudioEventCallbackData Data)>> mHandlers =
            new Dictionary<uint, List<(Action<AkCallbackType, AkEventCallbackInfo, AudioEventCallbackData>, AudioEventCallbackData)>>();
        /// <summary>
        /// IDs as GetAkGameObjectID gives them. Added only after a successful registration, and
        /// removed on unregister whatever the engine answers.
        /// </summary>
        private readonly HashSet<ulong> mRegisteredGameObjects = new HashSet<ulong>();
        /// <summary>
        /// Uses the default HashSet comparer, so bank names compare case-sensitively.
        /// </summary>
        private readonly HashSet<string> mLoadedBanks = new HashSet<string>();
        /// <summary>
        /// Created once in the constructor and passed to every post, so no new delegate is made per
        /// call.
        /// </summary>
        private readonly AkCallbackManager.EventCallback mEngineCallback;
        private AudioServiceSettings mSettings;
        /// <summary>
        /// While false, OnEngineCallback returns at once, so neither the handlers nor EventCallback
        /// hear callbacks that arrive then.
        /// </summary>
        private bool mCallbacksRegistered;

        public WwiseInterface()
        {
            mEngineCallback = OnEngineCallback;
        }

        /// <summary>Every start and end of a posted event, after the handlers of its playing ID heard it.</summary>
        public event Action<AkCallbackType, AkEventCallbackInfo> EventCallback;

        public bool IsBankLoaded(string bankName) => mLoadedBanks.Contains(bankName);

        public void LoadBank(string bankName)
        {
            // A failed load leaves the name out, so IsBankLoaded stays false and a later LoadBank
            // tries again.
            if (AkSoundEngine.LoadBank(bankName, out _) == AKRESULT.AK_Success)
            {
                mLoadedBanks.Add(bankName);
            }
        }

        public void UnloadBank(string bankName)
        {
            // The name is dropped whatever the engine returns, so IsBankLoaded turns false even if
            // the unload fails.
            AkSoundEngine.UnloadBank(bankName, IntPtr.Zero);
            mLoadedBanks.Remove(bankName);
        }

        public bool RegisterGameObject(GameObject gameObject, string name)
        {
            var registered = AkSoundEngine.RegisterGameObj(gameObject, name) == AKRESULT.AK_Success;
            // The ID is looked up only after success, so a failed registration records nothing and
            // sends nothing to the authoring tool.
            if (registered)
            {
                var id = AkSoundEngine.GetAkGameObjectID(gameObject);
                mRegisteredGameObjects.Add(id);
                SendToAuthoringTool("ak.soundengine.registerGameObj", new RegisterGameObjectArguments(id, name));
            }

            return registered;
        }

        public bool UnregisterGameObject(GameObject gameObject)
        {
            var id = AkSoundEngine.GetAkGameObjectID(gameObject);
            // The set and the authoring tool are updated before the engine call. The ID therefore
            // leaves the set even when the engine reports a failure.
            mRegisteredGameObjects.Remove(id);
            SendToAuthoringTool("ak.soundengine.unregisterGameObj", new UnregisterGameObjectArguments(id));
            return AkSoundEngine.UnregisterGameObj(gameObject) == AKRESULT.AK_Success;
        }

        /// <summary>
        /// True only for objects registered here and not unregistered since.
        /// </summary>
        public bool CanPostQueuedRequests(ulong audioObjectID) => mRegisteredGameObjects.Contains(audioObjectID);

        public void RegisterAkCallbackManagerEvent() => mCallbacksRegistered = true;

        public void UnregisterAkCallbackManagerEvent() => mCallbacksRegistered = false;

        public void ConnectToAuthoringTool()
        {
            // A null or empty address skips the connection, and nothing is sent to the tool until
            // a connection exists.
            if (string.IsNullOrEmpty(mSettings.AuthoringToolAddress) == false)
            {
                AkWaapiClient.Connect(mSettings.AuthoringToolAddress, mSettings.AuthoringToolPort);
            }
        }

        /// <param name="lifetime">A LifetimeType: the engine keeps every instance until it ends.</param>
        /// <param name="externalSourceFileID">The file the event's external source plays; None when it has none.</param>
        public WwiseShortID PostEvent(WwiseShortID eventID, GameObject gameObject, int lifetime, AkSoundPosition position, WwiseShortID externalSourceFileID)
        {
            // Position is set before the post, so the engine has the object's place when the event
            // starts. Up comes from the object's transform rather than from position. A connected
            // tool therefore hears setPosition before postEvent.
            SetPosition(gameObject, position.Position, position.Forward, gameObject.transform.up);
            // None yields a null array and a count of 0 for the engine. Any other ID yields one
            // entry that plays that file.
            var externalSources = externalSourceFileID == WwiseShortID.None
                ? null
                : new[] { new AkExternalSourceInfo { idFile = externalSourceFileID.ID } };
            // The returned playing ID is the key that AddAkCallbackManagerHandler and
            // StopPlayingID expect.
            var playingID = AkSoundEngine.PostEvent(eventID.ID, gameObject, kCallbackFlags, mEngineCallback, null, (uint)(externalSources?.Length ?? 0), externalSources);
            SendToAuthoringTool("ak.soundengine.postEvent", new PostEventArguments(eventID.ID, AkSoundEngine.GetAkGameObjectID(gameObject)));
            return playingID;
        }

        public bool StopPlayingID(WwiseShortID playingID, int fadeOutMs = Durations.ZeroFade)
        {
            // An event ID of 0 for the playing ID is taken to mean it is not playing, so nothing
            // is stopped and false comes back.
            if (AkSoundEngine.GetEventIDFromPlayingID(playingID.ID) == 0)
            {
                return false;
            }

            AkSoundEngine.StopPlayingID(playingID.ID, fadeOutMs);
            return true;
        }

        public void GetPlayingIDsFromGameObject(GameObject gameObject, Collection<WwiseShortID> playingIDs)
        {
            uint count = 0;
            // Two passes. The first, with a null array, only fills count; the second fills an
            // array of that size. For example, three playing events give count 3 and then ids[0]
            // to ids[2].
            AkSoundEngine.GetPlayingIDsFromGameObject(gameObject, ref count, null);
            var ids = new uint[count];
            AkSoundEngine.GetPlayingIDsFromGameObject(gameObject, ref count, ids);
            // Cleared only after both engine queries, so the caller's collection is replaced, not
            // appended to.
            playingIDs.Clear();
            for (var i = 0; i < count; ++i)
            {
                playingIDs.Add(ids[i]);
            }
        }

        public void AddAkCallbackManagerHandler(WwiseShortID playingID, Action<AkCallbackType, AkEventCallbackInfo, AudioEventCallbackData> handler,
                                                AudioEventCallbackData data)
        {
            // The first handler for an ID creates its list and later ones append to it, so the
            // handlers for one ID run in the order they were added.
            if (mHandlers.TryGetValue(playingID.ID, out var handlers) == false)
            {
                mHandlers.Add(playingID.ID, handlers = new List<(Action<AkCallbackType, AkEventCallbackInfo, AudioEventCallbackData>, AudioEventCallbackData)>());
            }

            handlers.Add((handler, data));
        }

        public void SetRtpc(WwiseShortID rtpcID, float value, int transitionMs) => AkSoundEngine.SetRTPCValue(rtpcID.ID, value, null, transitionMs);

        public void SetRtpc(WwiseShortID rtpcID, float value, GameObject gameObject) => AkSoundEngine.SetRTPCValue(rtpcID.ID, value, gameObject);

        public float GetParameter(WwiseShortID parameterID, GameObject gameObject)
        {
            // Whether the read succeeded is dropped here; callers who must tell a failed read from
            // a real value use TryGetParameter.
            TryGetParameter(parameterID, gameObject, out var value);
            return value;
        }

        public bool TryGetParameter(WwiseShortID parameterID, GameObject gameObject, out float value)
        {
            var valueType = 0;
            // valueType is passed by ref and discarded; only the success flag and the value reach
            // the caller.
            return AkSoundEngine.GetRTPCValue(parameterID.ID, gameObject, AkSoundEngine.AK_INVALID_PLAYING_ID, out value, ref valueType) == AKRESULT.AK_Success;
        }

        public void SetSwitch(WwiseShortID switchGroup, WwiseShortID switchValue, GameObject gameObject) =>
            AkSoundEngine.SetSwitch(switchGroup.ID, switchValue.ID, gameObject);

        public WwiseShortID GetSwitch(WwiseShortID switchGroup, GameObject gameObject)
        {
            // Whether the lookup succeeded is dropped here; TryGetSwitch tells a miss apart.
            TryGetSwitch(switchGroup, gameObject, out var switchValue);
            return switchValue;
        }

        public bool TryGetSwitch(WwiseShortID switchGroup, GameObject gameObject, out WwiseShortID switchValue)
        {
            var found = AkSoundEngine.GetSwitch(switchGroup.ID, gameObject, out var state) == AKRESULT.AK_Success;
            // Assigned even when the call fails, so switchValue carries whatever the engine left
            // in state.
            switchValue = state;
            return found;
        }

        public void SetPosition(GameObject gameObject, Vector3 position, Vector3 forward, Vector3 up)
        {
            // Only a successful engine call is mirrored. The WAAPI message carries forward, up and
            // position converted to its own vector type.
            if (AkSoundEngine.SetObjectPosition(gameObject, position, forward, up) == AKRESULT.AK_Success)
            {
                var waapiPosition = new WaapiPosition(ToWaapi(forward), ToWaapi(up), ToWaapi(position));
                SendToAuthoringTool("ak.soundengine.setPosition", new SetPositionArguments(AkSoundEngine.GetAkGameObjectID(gameObject), waapiPosition));
            }
        }

        public void PostStringToProfiler(string message, AkMonitorErrorLevel level) => AkSoundEngine.PostString(message, level);

        /// <summary>
        /// mSettings is held until Unbind sets it to null; ConnectToAuthoringTool is its only
        /// reader here.
        /// </summary>
        void IUse<AudioServiceSettings>.Bind(AudioServiceSettings service) => mSettings = service;

        void IUse<AudioServiceSettings>.Unbind(AudioServiceSettings service) => mSettings = null;

        private void OnEngineCallback(object cookie, AkCallbackType type, AkCallbackInfo info)
        {
            // Callbacks whose info is not event info are ignored, as is everything while the gate
            // is off.
            if (mCallbacksRegistered == false || (info is AkEventCallbackInfo eventInfo) == false)
            {
                return;
            }

            if (mHandlers.TryGetValue(eventInfo.playingID, out var handlers))
            {
                if (type == AkCallbackType.AK_EndOfEvent)
                {
                    // The list is removed before its handlers run, so end of event is the last
                    // call they get. A handler that adds another for the same ID starts a fresh
                    // list.
                    mHandlers.Remove(eventInfo.playingID);
                }

                // Iterates a copy, so handlers can add to this ID's list during the loop; handlers
                // added that way run from the next callback on.
                foreach (var (handler, data) in handlers.ToArray())
                {
                    handler(type, eventInfo, data);
                }
            }

            // Raised for every callback that passes the gate, whether or not any handler was added
            // for its playing ID.
            EventCallback?.Invoke(type, eventInfo);
        }

        private static WaapiVector3 ToWaapi(Vector3 vector) => new WaapiVector3(vector.x, vector.y, vector.z);

        private static void SendToAuthoringTool(string uri, object arguments)
        {
            // Nothing is sent while the WAAPI client is disconnected. Each mirrored call is a
            // no-op toward the tool then.
            if (AkWaapiClient.IsConnected())
            {
                // The argument object is serialised to JSON for the URI's arguments. The options
                // are an empty object and the result is discarded.
                AkWaapiClient.Call(uri, JsonMapper.ToJson(arguments), "{}", out _);
            }
        }
    }
}
