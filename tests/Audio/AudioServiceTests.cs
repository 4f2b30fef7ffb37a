using System;
using System.Collections.Generic;
using System.Linq;
using Carbon.Audio.Unity;
using Carbon.Core.AppFlow.Events;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Platform.Unity.Shared;
using UnityEngine;
using Xunit;

namespace Carbon.Audio.Tests
{
    public class AudioServiceTests
    {
        /// <summary>
        /// Logs each callback by name in arrival order, so a test can compare the whole sequence.
        /// It keeps the playing ID from OnEventStarted, because StopPlayingID needs it, and it
        /// keeps the last duration reported.
        /// </summary>
        private sealed class Recorder : RequestedAudioEventCallback, IAudioEventDurationCallback
        {
            public readonly List<string> Heard = new List<string>();
            public WwiseShortID PlayingID;
            public float Duration;
            public override void OnEventRequested(WwiseShortID eventID) => Heard.Add("Requested");
            public override void OnEventDenied() => Heard.Add("Denied");
            public override void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID) { PlayingID = playingID; Heard.Add("Started"); }
            public override void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID) => Heard.Add("Ended");
            public override void OnEventReleased() => Heard.Add("Released");
            public void OnEventDuration(WwiseShortID playingID, float duration) => Duration = duration;
        }

        private static readonly WwiseShortID kFootstep = new WwiseShortID("Play_Footstep");
        private static readonly WwiseShortID kExplosion = new WwiseShortID("Play_Explosion");
        private static readonly WwiseShortID kMusic = new WwiseShortID("Play_Music");

        private static IAudioObject Spawn(TestHost host, string name = "Object") =>
            host.Audio.SpawnAudioObject(new Vector3(1f, 2f, 3f), Vector3.forward, Vector3.up, name);

        private static GameObject EngineObject(IAudioObject audioObject) => ((AudioObjectInternal)audioObject).WwiseComponent.GameObject;

        /// <summary>
        /// Each post gets its own Recorder, so each request's callback history can be checked on
        /// its own.
        /// </summary>
        private static Recorder Post(TestHost host, WwiseShortID eventID, IAudioObject audioObject)
        {
            var recorder = new Recorder();
            host.Audio.PostEvent(eventID, audioObject, recorder);
            return recorder;
        }

        [Fact]
        public void AudioObjectsRegisterMoveAndDespawnWithTheSoundEngine()
        {
            using var host = new TestHost();
            // The count is taken first because the service's own objects are already registered;
            // the test only checks the two it adds.
            var registeredBefore = host.Audio.QueryNumRegisteredObjects();
            var audioObject = Spawn(host);
            var cart = new GameObject("Cart");
            cart.transform.position = new Vector3(10f, 0f, 0f);
            var child = host.Audio.SpawnAudioObject(cart.transform, "Child");
            Assert.True(AkSoundEngine.IsGameObjectRegistered(EngineObject(audioObject)));
            Assert.True(AkSoundEngine.IsGameObjectRegistered(EngineObject(child)));
            Assert.Equal(registeredBefore + 2, host.Audio.QueryNumRegisteredObjects());
            Assert.Contains(audioObject, host.Audio.AllAudioObjects);

            // The new position and forward only reach the engine once a frame has run, which is
            // why host.Frames comes before the read-back.
            audioObject.Position = new Vector3(5f, 0f, -2f);
            audioObject.Forward = Vector3.right;
            host.Frames();
            AkSoundEngine.TryGetObjectPosition(EngineObject(audioObject), out var position, out var forward, out _);
            Assert.True(position == new Vector3(5f, 0f, -2f));
            Assert.True(forward == Vector3.right);
            AkSoundEngine.TryGetObjectPosition(EngineObject(child), out position, out _, out _);
            // An object spawned on a transform reports the transform's world position (10, 0, 0),
            // not the position given at spawn.
            Assert.True(position == new Vector3(10f, 0f, 0f));

            host.Audio.LoadBank("Main");
            host.Audio.PostEvent(kExplosion, child);
            // With FollowListener set, the object takes the listener's position (0, 7, 0) on the
            // next frame, while the child keeps following the cart.
            audioObject.FollowListener = true;
            host.Audio.Listener.Position = new Vector3(0f, 7f, 0f);
            host.Frames();
            AkSoundEngine.TryGetObjectPosition(EngineObject(child), out position, out _, out _);
            Assert.True(position == new Vector3(10f, 0f, 0f));
            AkSoundEngine.TryGetObjectPosition(EngineObject(audioObject), out position, out _, out _);
            Assert.True(position == new Vector3(0f, 7f, 0f));
            cart.transform.position = new Vector3(12f, 0f, 0f);
            host.Frames();
            AkSoundEngine.TryGetObjectPosition(EngineObject(child), out position, out _, out _);
            Assert.True(position == new Vector3(12f, 0f, 0f));

            host.Audio.FlagAudioObjectForDespawn(audioObject);
            // Flagging the same object a second time is expected to fail a Carbon assertion rather
            // than be ignored.
            Assert.Throws<Carbon.Core.AssertionFailedException>(() => host.Audio.FlagAudioObjectForDespawn(audioObject));
            host.Frames();
            // No events are playing on this object, so one frame is enough to unregister it. The
            // next test contrasts this with an object that still has a sound playing.
            Assert.False(AkSoundEngine.IsGameObjectRegistered(EngineObject(audioObject)));
            Assert.False(host.Audio.AudioObjectExists(audioObject));
            Assert.DoesNotContain(audioObject, host.Audio.AllAudioObjects);
            // Only the child is still registered, so the count ends one above where it started.
            Assert.Equal(registeredBefore + 1, host.Audio.QueryNumRegisteredObjects());
        }

        [Fact]
        public void DespawnWaitsForTheObjectsEventsToEnd()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            host.Audio.PostEvent(kFootstep, audioObject);
            host.Frames();
            host.Audio.FlagAudioObjectForDespawn(audioObject);
            host.Frames();
            // The footstep is still playing, so the flagged object waits in the unregistering list
            // and still exists after a frame.
            Assert.Equal(1, host.Audio.QueryNumUnregisteringObjects());
            Assert.True(host.Audio.AudioObjectExists(audioObject));

            // Forty frames is the margin the test allows for the footstep to end; once it has
            // ended, the object leaves the engine.
            host.Frames(40);
            Assert.Equal(0, host.Audio.QueryNumUnregisteringObjects());
            Assert.False(AkSoundEngine.IsGameObjectRegistered(EngineObject(audioObject)));
        }

        [Fact]
        public void PostedEventPlaysOnTheObjectAndEndsWithTheEngine()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            var recorder = Post(host, kExplosion, audioObject);
            // Requested is heard synchronously inside PostEvent, but Started only comes after a
            // frame, so requests are queued until the update runs.
            Assert.Equal(new[] { "Requested" }, recorder.Heard);
            Assert.True(host.Audio.HasRequestedEvents(audioObject));

            host.Frames();
            var explosions = new WwiseShortID("Explosions");
            Assert.Equal(new[] { "Requested", "Started" }, recorder.Heard);
            Assert.Equal(2f, recorder.Duration);
            Assert.Equal(explosions, host.Audio.QueryCategoryID(recorder.PlayingID, audioObject));
            Assert.Contains(explosions, host.Audio.ActiveCategories);
            Assert.True(host.Audio.TryFindAudioObjectForPlayingID(recorder.PlayingID, out var playingOn));
            Assert.Same(audioObject, playingOn);
            Assert.Equal(1, audioObject.NumPlayingEvents);
            Assert.True(audioObject.TryFindEvent(recorder.PlayingID, out var audioEvent));
            Assert.Equal(kExplosion, audioEvent.EventID);
            Assert.Equal(2f, audioObject.FindMaxDuration());
            Assert.Single(audioObject.Events);

            // This is enough frames for the 2-second explosion to pass its EndTime, after which
            // RenderAudio ends it. Ending also takes its category off the active list and clears
            // the playing-ID lookup.
            host.Frames(125);
            Assert.Equal(new[] { "Requested", "Started", "Ended" }, recorder.Heard);
            Assert.DoesNotContain(explosions, host.Audio.ActiveCategories);
            Assert.Equal(0, audioObject.NumPlayingEvents);
            Assert.False(host.Audio.TryFindAudioObjectForPlayingID(recorder.PlayingID, out _));
        }

        [Fact]
        public void ServiceObjectsTakeEvents()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("UI");
            // The 2D, NIS, music and listener objects are owned by the service, so none is spawned
            // here; each one gets its own click post.
            var recorders = new[] { host.Audio.AudioObject2D, host.Audio.AudioObjectNIS, host.Audio.AudioObjectMusic, host.Audio.Listener }
                .Select(audioObject => Post(host, new WwiseShortID("Play_UI_Click"), audioObject)).ToList();
            host.Frames();
            Assert.All(recorders, recorder => Assert.Contains("Started", recorder.Heard));
        }

        [Fact]
        public void FullCategoryWithinMinLifetimeQueuesAndRetriesUntilASlotFrees()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            var first = Post(host, kFootstep, audioObject);
            host.Frames();
            // The queue limit is lowered only after the first footstep has started. Of the two
            // posts that follow, the second is queued and the third goes over the limit and is
            // denied at the next frame.
            host.Settings.MaxQueuedEvents = 1;
            var second = Post(host, kFootstep, audioObject);
            var overQueueLimit = Post(host, kFootstep, audioObject);
            host.Frames(10);
            // The queued request stays at Requested only: it is neither started nor denied while
            // the slot is taken.
            Assert.Equal(new[] { "Requested" }, second.Heard);
            Assert.Equal(new[] { "Requested", "Denied" }, overQueueLimit.Heard);

            // Once the first footstep ends, the queued one is retried and starts, all within these
            // 30 frames.
            host.Frames(30);
            Assert.Equal(new[] { "Requested", "Started", "Ended" }, first.Heard);
            Assert.Equal(new[] { "Requested", "Started" }, second.Heard);
        }

        [Fact]
        public void FullSiblingCategoryQueuesTheRequestUntilTheSiblingEnds()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            Post(host, kMusic, audioObject);
            host.Frames();
            var ambience = Post(host, new WwiseShortID("Play_Ambience"), audioObject);
            host.Frames(30);
            // The ambience request waits while music plays. The test name ties this to the two
            // categories being siblings.
            Assert.Equal(new[] { "Requested" }, ambience.Heard);

            host.Audio.StopAll(audioObject);
            // Two frames after StopAll, the queued ambience has still been neither started nor
            // denied.
            host.Frames(2);
            Assert.Equal(new[] { "Requested" }, ambience.Heard);
        }

        [Theory]
        [InlineData("Play_Explosion")]
        [InlineData("Play_Alarm")]
        public void FullCategoryKillsTheOldestWhenTheResultAllowsIt(string eventName)
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            var first = Post(host, new WwiseShortID(eventName), audioObject);
            host.Frames();
            // For both event names, the second post takes the slot: within one frame the first is
            // ended and the second started, so the oldest is killed rather than the new one
            // queued.
            var second = Post(host, new WwiseShortID(eventName), audioObject);
            host.Frames();
            Assert.Equal(new[] { "Requested", "Started", "Ended" }, first.Heard);
            Assert.Equal(new[] { "Requested", "Started" }, second.Heard);
        }

        [Theory]
        [InlineData("Play_Unknown")]
        [InlineData("Play_Gunshot")]
        [InlineData("Play_Orphan")]
        [InlineData("Play_UI_Click")]
        public void InvalidUncategorisedGroupOrUnloadedEventsAreDenied(string eventName)
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var recorder = Post(host, new WwiseShortID(eventName), Spawn(host));
            host.Frames();
            Assert.Equal(new[] { "Requested", "Denied" }, recorder.Heard);
        }

        [Fact]
        public void RequestsOnAFullOrDespawningObjectAreDenied()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            // With at most one playing event per object, the music fills the object and the
            // explosion posted after it is denied.
            host.Settings.MaxPlayingEventsOnAudioObject = 1;
            var full = Spawn(host);
            Post(host, kMusic, full);
            host.Frames();
            var tooMany = Post(host, kExplosion, full);
            var leaving = Spawn(host);
            var despawning = Post(host, kExplosion, leaving);
            // The despawn flag is set before the frame that would start the explosion, so the
            // pending request is denied instead.
            host.Audio.FlagAudioObjectForDespawn(leaving);
            host.Frames();
            Assert.Equal(new[] { "Requested", "Denied" }, tooMany.Heard);
            Assert.Equal(new[] { "Requested", "Denied" }, despawning.Heard);
        }

        [Fact]
        public void BanksGateTheirEvents()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            var click = new WwiseShortID("Play_UI_Click");
            host.Audio.LoadBank("UI");
            var loaded = Post(host, click, audioObject);
            host.Frames();
            // After the UI bank is unloaded, the same event ID is denied, so each post is checked
            // against the banks loaded at that moment.
            host.Audio.UnloadBank("UI");
            var unloaded = Post(host, click, audioObject);
            host.Frames();
            Assert.Contains("Started", loaded.Heard);
            Assert.Equal(new[] { "Requested", "Denied" }, unloaded.Heard);
        }

        [Fact]
        public void StopsEndTheirEventsAndReleaseCallbackReleases()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            var stoppedByEvent = Post(host, kFootstep, audioObject);
            var queued = Post(host, kFootstep, audioObject);
            var stoppedByID = Post(host, kMusic, audioObject);
            var other = Spawn(host, "Other");
            var stoppedByAll = Post(host, kExplosion, other);
            host.Frames();
            var requested = Post(host, kFootstep, audioObject);
            // StopEvent works without a frame: it denies both the queued footstep and the one
            // requested after the frame, and it ends the playing one.
            host.Audio.StopEvent(kFootstep, audioObject);
            Assert.All(new[] { queued, requested }, recorder => Assert.Equal(new[] { "Requested", "Denied" }, recorder.Heard));
            host.Audio.StopPlayingID(stoppedByID.PlayingID, audioObject, 100);
            host.Audio.StopAll(other);
            Assert.All(new[] { stoppedByEvent, stoppedByID, stoppedByAll }, recorder => Assert.Equal("Ended", recorder.Heard.Last()));
            Assert.Equal(0, audioObject.NumPlayingEvents + other.NumPlayingEvents);

            var active = Post(host, kMusic, audioObject);
            host.Frames();
            // A denied request stays denied: the slot freed by the stops does not revive the
            // queued footstep.
            Assert.Equal(new[] { "Requested", "Denied" }, queued.Heard);
            var pending = new Recorder();
            // The active recorder is registered a second time, now as part of a collection posted
            // together with pending.
            host.Audio.PostEvent(kExplosion, audioObject, new Carbon.Core.Collections.Collection<IAudioEventCallback> { active, pending });
            // Releasing on audioObject releases both of active's registrations, which gives the
            // two Released entries. Releasing pending against the other object finds nothing, so
            // pending hears no Released.
            host.Audio.ReleaseCallback(active, audioObject);
            host.Audio.ReleaseCallback(pending, other);
            Assert.Equal(new[] { "Requested", "Started", "Requested", "Released", "Released" }, active.Heard);
            Assert.DoesNotContain("Released", pending.Heard);

            host.Audio.StopPlayingID(active.PlayingID, audioObject);
            // After release, stopping the event adds no Ended, so a released callback hears
            // nothing more.
            Assert.Equal("Released", active.Heard.Last());
        }

        [Fact]
        public void SwitchesAndRtpcsReachTheEngineAndReadBack()
        {
            using var host = new TestHost();
            var audioObject = Spawn(host);
            WwiseShortID surface = new WwiseShortID("Surface"), grass = new WwiseShortID("Grass"), speed = new WwiseShortID("Speed");
            Assert.False(host.Audio.TryQuerySwitch(surface, audioObject, out _));
            // Before any set, both queries fail instead of returning a default value.
            Assert.False(host.Audio.TryQueryParameter(speed, audioObject, out _));

            host.Audio.SetSwitch(surface, grass, audioObject);
            host.Audio.SetGlobalRtpc(speed, 3f);
            Assert.Equal(grass, host.Audio.QuerySwitch(surface, audioObject));
            Assert.Equal(3f, host.Audio.QueryParameter(speed, audioObject));
            // The object's own value then takes priority over the global 3.
            host.Audio.SetRtpc(speed, 7f, audioObject);
            Assert.True(host.Audio.TryQueryParameter(speed, audioObject, out var value));
            Assert.Equal(7f, value);
            // The service also keeps switch and RTPC values in the object's own caches, and these
            // are checked here next to the engine read-back.
            Assert.True(audioObject.Switches.TryGet(surface, out var cached) && cached == grass);
            Assert.True(audioObject.Rtpcs.TryGet(speed, out var cachedValue) && cachedValue == 7f);
            Assert.True(audioObject.TryGetTagForKey(surface, out var tag) && tag.Value == grass);
            // No radius was set, so the object is expected to report the MaxDistance setting.
            Assert.Equal(host.Settings.MaxDistance, host.Audio.QueryRadius(audioObject));
        }

        [Fact]
        public void CategoriesAndEventPropertiesAreFoundByTheirQueries()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            var explosions = new WwiseShortID("Explosions");
            Assert.True(host.Audio.TryFindAudioEventCategory(explosions, out var category));
            Assert.Equal(1, category.MaxEvents);
            // Right after the bank loads, the explosions category counts as past its minimum
            // lifetime and footsteps does not; the footstep queueing test relies on this.
            Assert.True(host.Audio.HasCategoryLifetimeElapsed(explosions));
            Assert.False(host.Audio.HasCategoryLifetimeElapsed(new WwiseShortID("Footsteps")));
            Assert.True(host.Audio.QueryCategoryAge(explosions) < TimeSpan.FromSeconds(1));

            var loudness = new WwiseShortID("Loudness");
            // Event properties are found only after ReloadAudioEventConfigData, and never for an
            // event the config does not know.
            Assert.False(host.Audio.TryFindAudioEventProperties(kFootstep, audioObject, out _));
            host.Audio.ReloadAudioEventConfigData();
            Assert.False(host.Audio.TryFindAudioEventProperties(new WwiseShortID("Play_Unknown"), audioObject, out _));
            Assert.True(host.Audio.TryFindAudioEventProperties(kFootstep, audioObject, out var properties));
            Assert.Equal(new WwiseShortID("Loud"), properties[loudness].Value);

            var metadata = new ExternalAudioSourcesMetadataService.Metadata();
            // The metadata is keyed by the engine GameObject. Adding Platform = Console to that
            // object changes the footstep's Loudness from Loud to Soft.
            metadata.AudioObjectKey.ID = EngineObject(audioObject);
            metadata.KeyValues.Push(new WwiseShortID("Platform"), new WwiseShortID("Console"));
            host.Audio.ExternalSourcesMetadata.AudioObjects.Add(metadata);
            Assert.True(host.Audio.TryFindAudioEventProperties(kFootstep, audioObject, out properties));
            Assert.Equal(new WwiseShortID("Soft"), properties[loudness].Value);
        }

        [Fact]
        public void VolumeOptionsSetTheirRtpcsInDecibels()
        {
            using var host = new TestHost();
            float Global(WwiseShortID rtpc)
            {
                var valueType = 0;
                AkSoundEngine.GetRTPCValue(rtpc.ID, null, 0, out var value, ref valueType);
                return value;
            }

            host.Settings.VolumeSfx.Value = 0.5f;
            host.Settings.VolumeMusic.Value = 0f;
            host.Settings.VolumeSpeech.Value = 0.1f;
            // The expected values are 20·log10 of the volume: 0.5 gives -6.02 dB and 0.1 gives -20
            // dB, compared to 2 decimal places. A volume of 0 has no logarithm and is expected to
            // give -96 dB.
            Assert.Equal(-6.02f, Global(host.Settings.VolumeSfxEventID), 2);
            Assert.Equal(-96f, Global(host.Settings.VolumeMusicEventID));
            Assert.Equal(-20f, Global(host.Settings.VolumeSpeechEventID), 2);
            host.Settings.MasterAudioVolume.Value = 0.5f;
            Assert.Equal(-6.02f, Global(host.Settings.VolumeMasterEventID), 2);
            // Setting the master volume changes only the master RTPC; music and speech keep their
            // earlier decibel values.
            Assert.Equal(-96f, Global(host.Settings.VolumeMusicEventID));
            Assert.Equal(-20f, Global(host.Settings.VolumeSpeechEventID), 2);
        }

        [Fact]
        public void FocusAndProfilerReachThePlatformAndTheEngineUntilTearDown()
        {
            var messages = new List<string>();
            void OnLog(string condition, string stackTrace, LogType type) => messages.Add(condition);
            Application.logMessageReceived += OnLog;
            try
            {
                // The host is not put in a using block, because the test destroys its root itself
                // and disposes afterwards.
                var host = new TestHost();
                host.Audio.ApplicationFocus(false);
                Assert.False(AndroidAudioRoutePoller.IsAppInFocus);
                ServiceFacade.Get<IEventSystem>().Publish(new ApplicationFocusChangedEvent(ApplicationFocusChangedEvent.FocusType.HasFocus));
                Assert.True(AndroidAudioRoutePoller.IsAppInFocus);
                host.Audio.PostStringToProfiler("marker", AkMonitorErrorLevel.ErrorLevel_Message);
                Assert.Contains(messages, message => message.Contains("marker"));

                // Once the root is destroyed, a string posted directly to the engine is expected
                // to leave the Unity log empty.
                UnityEngine.Object.DestroyImmediate(host.Root);
                messages.Clear();
                AkSoundEngine.PostString("after", AkMonitorErrorLevel.ErrorLevel_Message);
                Assert.Empty(messages);
                host.Dispose();
            }
            finally
            {
                Application.logMessageReceived -= OnLog;
            }
        }

        [Fact]
        public void AuthoringToolHearsTheEngineCallsOnlyOnceConnected()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var audioObject = Spawn(host);
            host.Audio.PostEvent(kExplosion, audioObject);
            host.Frames();
            // Before connecting, the engine calls produce no authoring-tool calls.
            Assert.Empty(AkWaapiClient.Calls);

            host.Settings.AuthoringToolAddress = "localhost";
            host.Audio.ConnectToAuthoringTool();
            // Only "localhost" was configured, so port 8080 is expected to be appended on connect.
            Assert.Equal("localhost:8080", AkWaapiClient.ConnectedAddress);
            var other = Spawn(host, "Other");
            host.Audio.PostEvent(kExplosion, other);
            host.Frames();
            host.Audio.FlagAudioObjectForDespawn(audioObject);
            // 200 frames give the first object's explosion time to end, so its despawn completes
            // and unregisterGameObj is sent.
            host.Frames(200);
            var id = AkSoundEngine.GetAkGameObjectID(EngineObject(other));
            var calls = AkWaapiClient.Calls.Select(call => call.Uri).ToList();
            Assert.Contains(("ak.soundengine.registerGameObj", $"{{\"gameObject\":{id},\"name\":\"AudioObject_{EngineObject(other)}\"}}"), AkWaapiClient.Calls);
            Assert.Contains(("ak.soundengine.postEvent", $"{{\"event\":{kExplosion.ID},\"gameObject\":{id}}}"), AkWaapiClient.Calls);
            Assert.Contains("ak.soundengine.setPosition", calls);
            Assert.Contains("ak.soundengine.unregisterGameObj", calls);
            // The front vector (0, 0, 1) is Vector3.forward, as passed by Spawn.
            Assert.Contains(AkWaapiClient.Calls, call => call.Args.Contains("\"position\":{\"orientationFront\":{\"x\":0,\"y\":0,\"z\":1}"));
        }
    }
}
