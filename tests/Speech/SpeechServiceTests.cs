/*
 * Drives the speech service inside a TestHost. A speaker is an audio object spawned through the
 * audio service, paired with a pooled SpeechObject whose Key is that object's ID, and a line is
 * requested by a speech-event tag plus file IDs. Recorder captures the callback sequence and the
 * playing ID, so each test can check when a request starts, ends or is denied. host.Frames
 * advances the services and renders audio, so queued requests only move when frames run. Most
 * tests load the Main bank first and follow priority, cooldown, queueing, overrides and pooling
 * across several frames.
 */
using System.Collections.Generic;
using Carbon.Audio.Unity;
using UnityEngine;
using Xunit;

namespace Carbon.Audio.Tests
{
    public class SpeechServiceTests
    {
        /// <summary>
        /// Records each callback by name, in order. It keeps the playing ID from OnEventStarted so
        /// a test can look up the line that is playing.
        /// </summary>
        private sealed class Recorder : RequestedAudioEventCallback
        {
            public readonly List<string> Heard = new List<string>();
            public WwiseShortID PlayingID;
            public override void OnEventDenied() => Heard.Add("Denied");
            public override void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID) { PlayingID = playingID; Heard.Add("Started"); }
            public override void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID) => Heard.Add("Ended");
            public override void OnEventReleased() => Heard.Add("Released");
        }

        /// <summary>
        /// Builds request tags holding only the speech-event entry: the kSpeechEventPrefix key with
        /// the event's short ID.
        /// </summary>
        private static AudioTagCollection Event(string name)
        {
            var tags = new AudioTagCollection();
            tags.Push(AudioTags.kSpeechEventPrefix, new WwiseShortID(name));
            return tags;
        }

        /// <summary>
        /// The SpeechObject comes from its pool, and its Key ties it to the spawned audio object. A
        /// test that sees Key reset to 0 must set it again before reusing the speaker.
        /// </summary>
        private static (SpeechObject, IAudioObject) Speaker(TestHost host, string name)
        {
            var audioObject = host.Audio.SpawnAudioObject(Vector3.zero, Vector3.forward, Vector3.up, name);
            var speechObject = SpeechObject.Reserve();
            speechObject.Key = audioObject.ID;
            return (speechObject, audioObject);
        }

        /// <summary>
        /// Uses the RequestSpeech overload that takes a single file ID; callback may be null.
        /// </summary>
        private static SpeechService.SpeechRequestResult Request(TestHost host, (SpeechObject, IAudioObject) speaker, string eventName,
                                                                 string file, IAudioEventCallback callback = null) =>
            host.Speech.RequestSpeech(Event(eventName), new WwiseShortID(file), speaker.Item1, speaker.Item2, callback);

        [Fact]
        public void RequestedLinePlaysThroughTheAudioServiceAndEnds()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var guard = Speaker(host, "Guard");
            var heard = new Recorder();
            // A successful request is only queued: nothing has started, and NumQueuedRequests is 1
            // until frames run.
            Assert.Equal(SpeechService.SpeechRequestResult.Success, Request(host, guard, "VO_Greeting", "Guard_Greeting", heard));
            Assert.Equal(1, host.Speech.NumQueuedRequests);

            // Three frames are enough for the queued line to start and leave the queue.
            host.Frames(3);
            Assert.Equal(new[] { "Started" }, heard.Heard);
            Assert.Equal(0, host.Speech.NumQueuedRequests);
            Assert.True(host.Speech.TryGetSpeechLineFromPlayingID(heard.PlayingID, out var line));
            Assert.Equal("Halt! Who goes there?", line.Text);
            // The playing event's external source file ID equals the chosen line's FileID.
            Assert.Equal(line.FileID.ID, AkSoundEngine.GetExternalSourceFileID(heard.PlayingID.ID));

            host.Frames(70);
            Assert.Equal(new[] { "Started", "Ended" }, heard.Heard);
            // Once the line has ended, its playing ID no longer maps to a line.
            Assert.False(host.Speech.TryGetSpeechLineFromPlayingID(heard.PlayingID, out _));
        }

        [Fact]
        public void LinePositionAdvancesPerRequestAndFallsBackToTheFirstLine()
        {
            using var host = new TestHost();
            // The line set is fetched by the same file ID the requests use, so its LinePosition
            // can be read after each request.
            host.Speech.LineSetDB.TryGet(new WwiseShortID("Guard_Greeting"), out var lineSet);
            var files = new AudioTagCollection();
            // This overload takes the files as tags under kAllLocalizedFilesPrefix rather than as
            // a single ID.
            files.Push(AudioTags.kAllLocalizedFilesPrefix, new WwiseShortID("Guard_Greeting"));
            var guard = Speaker(host, "Guard");
            var positions = new List<int>();
            for (var i = 0; i < 3; ++i)
            {
                Assert.Equal(SpeechService.SpeechRequestResult.Success,
                             host.Speech.RequestSpeech(Event("VO_Greeting"), files, guard.Item1, guard.Item2));
                positions.Add(lineSet.LinePosition);
            }

            // Positions 0, 1, 0 show the position advancing with each success and falling back to
            // the first line on the third request.
            Assert.Equal(new[] { 0, 1, 0 }, positions);
            // With MaxAvailableLines at 3 the request is denied and the position stays at 0. At 5
            // the request goes through and the position moves to 1.
            host.Settings.MaxAvailableLines = 3;
            Assert.Equal(SpeechService.SpeechRequestResult.DeniedHigherPriorityPlaying,
                         host.Speech.RequestSpeech(Event("VO_Greeting"), files, guard.Item1, guard.Item2));
            Assert.Equal(0, lineSet.LinePosition);
            host.Settings.MaxAvailableLines = 5;
            host.Speech.RequestSpeech(Event("VO_Greeting"), files, guard.Item1, guard.Item2);
            Assert.Equal(1, lineSet.LinePosition);
            // ResetLinePosition for this speaker and line set makes the next request pick the
            // first line again.
            host.Speech.ResetLinePosition(guard.Item1, lineSet);
            host.Speech.RequestSpeech(Event("VO_Greeting"), files, guard.Item1, guard.Item2);
            Assert.Equal(0, lineSet.LinePosition);
        }

        /// <summary>
        /// Each row breaks a different lookup: an unknown event, an unknown file, and Guard_Silent.
        /// Each one maps to its own denial result.
        /// </summary>
        [Theory]
        [InlineData("VO_Unknown", "Guard_Greeting", SpeechService.SpeechRequestResult.DeniedNoProperties)]
        [InlineData("VO_Greeting", "Guard_Unknown", SpeechService.SpeechRequestResult.DeniedNoLines)]
        [InlineData("VO_Greeting", "Guard_Silent", SpeechService.SpeechRequestResult.DeniedLineEmpty)]
        public void UnresolvedRequestIsDeniedAndItsCallbackAbandoned(string eventName, string file, SpeechService.SpeechRequestResult denial)
        {
            using var host = new TestHost();
            var heard = new Recorder();
            // A denial at request time calls OnEventDenied at once and queues nothing. Heard then
            // holds only Denied.
            Assert.Equal(denial, Request(host, Speaker(host, "Guard"), eventName, file, heard));
            Assert.Equal(new[] { "Denied" }, heard.Heard);
            Assert.Equal(0, host.Speech.NumQueuedRequests);
        }

        [Fact]
        public void GateDeniesUnderAHigherPriorityLineInCooldownAndByChance()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            host.Settings.MaxAvailableLines = 2;
            var guard = Speaker(host, "Guard");
            Recorder greeting = new Recorder(), alert = new Recorder();
            Request(host, guard, "VO_Greeting", "Guard_Greeting", greeting);
            host.Frames(3);
            // The alert is requested while the greeting plays on the same speaker and takes its
            // place. Three frames later the greeting has ended and the alert has started.
            Request(host, guard, "VO_Alert", "Guard_Alert", alert);
            host.Frames(3);
            Assert.Equal(new[] { "Started", "Ended" }, greeting.Heard);
            Assert.Equal(new[] { "Started" }, alert.Heard);
            var heard = new Recorder();
            // While the alert plays, a greeting for the same speaker is denied, and its callback
            // hears only Denied.
            Assert.Equal(SpeechService.SpeechRequestResult.DeniedHigherPriorityPlaying, Request(host, guard, "VO_Greeting", "Guard_Greeting", heard));
            Assert.Equal(new[] { "Denied" }, heard.Heard);

            host.Frames(70);
            // After the alert ends, each event meets a different gate on the same speaker:
            // VO_Taunt is refused by cooldown, VO_Chatter by chance, and VO_Greeting is accepted.
            Assert.Equal(SpeechService.SpeechRequestResult.DeniedInCooldown, Request(host, guard, "VO_Taunt", "Guard_Greeting"));
            Assert.Equal(SpeechService.SpeechRequestResult.DeniedChance, Request(host, guard, "VO_Chatter", "Guard_Greeting"));
            Assert.Equal(SpeechService.SpeechRequestResult.Success, Request(host, guard, "VO_Greeting", "Guard_Greeting"));
            // Guard and Cook are both accepted, but Smith, a third speaker, is denied with
            // DeniedHigherPriorityPlaying while MaxAvailableLines is 2.
            Assert.Equal(SpeechService.SpeechRequestResult.Success, Request(host, Speaker(host, "Cook"), "VO_Greeting", "Guard_Greeting"));
            Assert.Equal(SpeechService.SpeechRequestResult.DeniedHigherPriorityPlaying,
                         Request(host, Speaker(host, "Smith"), "VO_Greeting", "Guard_Greeting"));
        }

        [Fact]
        public void ASpeakerSaysOneLineAtATimeAndTheNextOfASequenceSkipsTheCooldown()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var guard = Speaker(host, "Guard");
            Recorder first = new Recorder(), second = new Recorder(), next = new Recorder();
            // Two taunts for one speaker are both queued. Only the first starts, and the second
            // waits for it to end rather than being denied.
            Request(host, guard, "VO_Taunt", "Guard_Greeting", first);
            Request(host, guard, "VO_Taunt", "Guard_Greeting", second);
            host.Frames(3);
            Assert.Equal(new[] { "Started" }, first.Heard);
            Assert.Empty(second.Heard);
            host.Frames(62);
            Assert.Equal(new[] { "Started", "Ended" }, first.Heard);
            Assert.Equal(new[] { "Started" }, second.Heard);

            // A taunt requested while the second one plays is accepted without a cooldown denial,
            // but it still waits until that line ends.
            Assert.Equal(SpeechService.SpeechRequestResult.Success, Request(host, guard, "VO_Taunt", "Guard_Greeting", next));
            // Thirty frames in, the second line still plays, so next has heard nothing.
            // Thirty-five more frames end it, and next starts.
            host.Frames(30);
            Assert.Empty(next.Heard);
            host.Frames(35);
            Assert.Equal(new[] { "Started", "Ended" }, second.Heard);
            Assert.Equal(new[] { "Started" }, next.Heard);
            // After the sequence has finished and 130 more frames have passed, a fresh taunt is
            // refused by cooldown.
            host.Frames(130);
            Assert.Equal(SpeechService.SpeechRequestResult.DeniedInCooldown, Request(host, guard, "VO_Taunt", "Guard_Greeting"));
        }

        [Fact]
        public void MoreImportantRequestPlaysFirstAndExpiredOnesAreAbandoned()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            Recorder greeting = new Recorder(), alert = new Recorder(), late = new Recorder();
            // Guard's greeting is requested before Captain's alert. The assertion takes the lower
            // playing ID to mean the alert was posted first.
            Request(host, Speaker(host, "Guard"), "VO_Greeting", "Guard_Greeting", greeting);
            Request(host, Speaker(host, "Captain"), "VO_Alert", "Guard_Alert", alert);
            host.Frames(3);
            Assert.True(alert.PlayingID.ID < greeting.PlayingID.ID);

            var aside = new Recorder();
            // Smith's aside does not start within 30 frames and has started after 35 more.
            Request(host, Speaker(host, "Smith"), "VO_Aside", "Guard_Greeting", aside);
            host.Frames(30);
            Assert.Empty(aside.Heard);
            host.Frames(35);
            Assert.Equal(new[] { "Started" }, aside.Heard);

            Request(host, Speaker(host, "Cook"), "VO_Greeting", "Guard_Greeting", late);
            // A single frame with a delta time of 3 seconds makes Cook's queued greeting expire.
            // It is abandoned with Denied instead of playing.
            host.Frames(1, 3f);
            Assert.Equal(new[] { "Denied" }, late.Heard);
        }

        [Fact]
        public void ClearRemoveAndStopTakeTheSpeakersLinesAway()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var guard = Speaker(host, "Guard");
            var cook = Speaker(host, "Cook");
            Recorder first = new Recorder(), other = new Recorder(), removed = new Recorder();
            Request(host, guard, "VO_Greeting", "Guard_Greeting", first);
            Request(host, cook, "VO_Greeting", "Guard_Greeting", other);
            // ClearSpeechRequestQueue denies every queued request, whatever the speaker.
            host.Speech.ClearSpeechRequestQueue();
            Assert.Equal(new[] { "Denied" }, first.Heard);
            Assert.Equal(new[] { "Denied" }, other.Heard);

            Request(host, guard, "VO_Greeting", "Guard_Greeting", removed);
            Request(host, cook, "VO_Greeting", "Guard_Greeting", other = new Recorder());
            // Only the guard's queued request is denied. Cook's request stays, leaving one in the
            // queue.
            host.Speech.RemoveQueuedRequestsForSpeechObject(guard.Item1);
            Assert.Equal(new[] { "Denied" }, removed.Heard);
            Assert.Equal(1, host.Speech.NumQueuedRequests);

            host.Frames(3);
            // Cook's line is playing and the guard has a new queued request. Stopping both ends
            // Cook's line and denies the guard's request before it starts.
            Request(host, guard, "VO_Greeting", "Guard_Greeting", removed = new Recorder());
            host.Speech.StopPlayingSpeech(cook.Item1);
            host.Speech.StopPlayingSpeech(guard.Item1);
            host.Frames(2);
            Assert.Equal(new[] { "Started", "Ended" }, other.Heard);
            Assert.Equal(new[] { "Denied" }, removed.Heard);

            Request(host, guard, "VO_Greeting", "Guard_Greeting", removed = new Recorder());
            // Stopped after a single frame, before it has started, the request is denied.
            host.Frames();
            host.Speech.StopPlayingSpeech(guard.Item1);
            host.Frames(3);
            Assert.Equal(new[] { "Denied" }, removed.Heard);
            // The speaker is not left blocked: a new request starts normally.
            Request(host, guard, "VO_Greeting", "Guard_Greeting", removed = new Recorder());
            host.Frames(3);
            Assert.Equal(new[] { "Started" }, removed.Heard);
        }

        [Fact]
        public void SpeakerTagOverridesAndRequiredEventTags()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var speaker = Speaker(host, "Guard");
            var guard = speaker.Item1;
            var files = new AudioTagCollection();
            files.Push(AudioTags.kAllLocalizedFilesPrefix, new WwiseShortID("Guard_Greeting"));
            // The speaker's override for the localized-files key takes the place of the request's
            // Guard_Greeting tag, so the Guard_Alert line "Intruder!" plays. The caller's files
            // collection still holds Guard_Greeting.
            host.Speech.SetOverrideAudioTag(guard, new AudioTag(AudioTags.kAllLocalizedFilesPrefix, new WwiseShortID("Guard_Alert")));
            var heard = new Recorder();
            host.Speech.RequestSpeech(Event("VO_Greeting"), files, guard, speaker.Item2, heard);
            host.Frames(3);
            Assert.True(host.Speech.TryGetSpeechLineFromPlayingID(heard.PlayingID, out var line));
            Assert.Equal("Intruder!", line.Text);
            Assert.Equal(new WwiseShortID("Guard_Greeting"), files.SearchForPrefix(AudioTags.kAllLocalizedFilesPrefix).Value);
            host.Speech.ClearOverrideAudioTag(guard, AudioTags.kAllLocalizedFilesPrefix);

            var mood = new WwiseShortID("Mood");
            // Setting an override under the same key twice keeps one entry with the latest value.
            // Clearing that key leaves no overrides.
            host.Speech.SetOverrideAudioTag(guard, new AudioTag(mood, new WwiseShortID("Calm")));
            host.Speech.SetOverrideAudioTag(guard, new AudioTag(mood, new WwiseShortID("Angry")));
            Assert.Equal(new WwiseShortID("Angry"), guard.AudioTagOverrides.SearchForPrefix(mood).Value);
            host.Speech.ClearOverrideAudioTag(guard, mood);
            Assert.Equal(0, guard.AudioTagOverrides.Count);

            var tags = Event("VO_Greeting");
            // The event's required tags are written into the given collection: Mood becomes
            // Alarmed, and the event tag becomes VO_Alert in place of VO_Greeting.
            Assert.True(host.Speech.TryGetRequiredTagsForEvent(new WwiseShortID("VO_Alert"), tags));
            Assert.Equal(new WwiseShortID("Alarmed"), tags.SearchForPrefix(mood).Value);
            Assert.Equal(new WwiseShortID("VO_Alert"), tags.SearchForPrefix(AudioTags.kSpeechEventPrefix).Value);
            // For an unknown event the call returns false and leaves the collection empty,
            // removing what it held before.
            Assert.False(host.Speech.TryGetRequiredTagsForEvent(new WwiseShortID("VO_Unknown"), tags));
            Assert.Equal(0, tags.Count);
        }

        [Fact]
        public void EndedLineFreesTheSpeakerAndReleasesItsPooledParts()
        {
            using var host = new TestHost();
            host.Audio.LoadBank("Main");
            var guard = Speaker(host, "Guard");
            // The callback is a ReleaseObjectCallback reserved for the guard's SpeechObject. While
            // the alert plays, the speaker's priority reads 5.
            Request(host, guard, "VO_Alert", "Guard_Alert", ReleaseObjectCallback.Reserve(guard.Item1));
            host.Frames(3);
            Assert.Equal(5, guard.Item1.CurrentlyPlayingPriority);
            host.Frames(70);
            // When the line ends, Key reads 0 and the priority is back to 0.
            Assert.Equal(0UL, guard.Item1.Key);
            Assert.Equal(0, guard.Item1.CurrentlyPlayingPriority);

            // Key has to be set again before the speaker can make another successful request.
            guard.Item1.Key = guard.Item2.ID;
            Assert.Equal(SpeechService.SpeechRequestResult.Success, Request(host, guard, "VO_Greeting", "Guard_Greeting"));
        }
    }
}
