using System.Collections.Generic;
using Carbon.Audio.Unity;
using UnityEngine;
using Xunit;

namespace Carbon.Audio.Tests
{
    public class SpeechServiceTests
    {
        private sealed class Recorder : RequestedAudioEventCallback
        {
            public readonly List<string> Heard = new List<string>();
            public WwiseShortID PlayingID;
            public override void OnEventDenied() => Heard.Add("Denied");
            public override void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID) { PlayingID = playingID; Heard.Add("Started"); }
            public override void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID) => Heard.Add("Ended");
            public override void OnEventReleased() => Heard.Add("Released");
        }

        private static AudioTagCollection Event(string name)
        {
            var tags = new AudioTagCollection();
            tags.Push(AudioTags.kSpeechEventPrefix, new WwiseShortID(name));
            return tags;
        }

        private static (SpeechObject, IAudioObject) Speaker(TestHost host, string name)
        {
            var audioObject = host.Audio.SpawnAudioObject(Vector3.zero, Vector3.forward, Vector3.up, name);
            var speechObject = SpeechObject.Reserve();
            speechObject.Key = audioObject.ID;
            return (speechObject, audioObject);
        }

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
            Assert.Equal(SpeechService.SpeechRequestResult.Success, Request(host, guard, "VO_Greeting", "Guard_Greeting", heard));
            Assert.Equal(1, host.Speech.NumQueuedRequests);

            host.Frames(3);
            Assert.Equal(new[] { "Started" }, heard.Heard);
            Assert.Equal(0, host.Speech.NumQueuedRequests);
            Assert.True(host.Speech.TryGetSpeechLineFromPlayingID(heard.PlayingID, out var line));
            Assert.Equal("Halt! Who goes there?", line.Text);

            host.Frames(70);
            Assert.Equal(new[] { "Started", "Ended" }, heard.Heard);
            Assert.False(host.Speech.TryGetSpeechLineFromPlayingID(heard.PlayingID, out _));
        }
    }
}
