/*
 * Builds the audio root GameObject with AudioBootstrap, then fetches IAudioService and
 * SpeechService from ServiceFacade, so both lookups come after the component is added. It loads
 * the Main bank and spawns two audio objects. A RequestedAudioEventCallback subclass is handed in
 * with each request, and the service reports the request's progress through it. The frame loop
 * then drives both the host and the sound engine, so the callbacks print as simulated time passes.
 */
using System;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core.Services;
using StandIns;
using UnityEngine;

// Plays Unity's part: a GameObject with the AudioBootstrap component and a fixed number of frames, each rendered by
// the sound engine. In between, as a game script would, it posts one event and requests one voice line.
public static class Program
{
    /// <summary>
    /// Stamps each report with Time.time, so the output shows when in the simulated run the
    /// explosion was started and ended.
    /// </summary>
    private class PrintingCallback : RequestedAudioEventCallback
    {
        public override void OnEventDenied() => Console.WriteLine("Explosion: denied");

        public override void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID) =>
            Console.WriteLine($"Explosion: started at {Time.time:F2}s, playing ID {playingID}");

        public override void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID) =>
            Console.WriteLine($"Explosion: ended at {Time.time:F2}s");
    }

    private class LineCallback : RequestedAudioEventCallback
    {
        public override void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID)
        {
            ServiceFacade.Get<SpeechService>().TryGetSpeechLineFromPlayingID(playingID, out var line);
            Console.WriteLine($"Guard says: \"{line.Text}\" at {Time.time:F2}s");
        }

        public override void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID) =>
            Console.WriteLine($"Guard's line ended at {Time.time:F2}s");
    }

    public static int Main()
    {
        var root = new GameObject("Audio");
        root.AddComponent<AudioBootstrap>();
        var audio = ServiceFacade.Get<IAudioService>();
        audio.LoadBank("Main");

        var barrel = audio.SpawnAudioObject(new Vector3(4f, 0f, 2f), Vector3.forward, Vector3.up, "Barrel");
        // Whether the explosion plays or is denied is reported only through the callback's
        // methods, not through a return value here.
        audio.PostEvent(new WwiseShortID("Play_Explosion"), barrel, new PrintingCallback());

        var guardObject = audio.SpawnAudioObject(new Vector3(-3f, 0f, 5f), Vector3.forward, Vector3.up, "Guard");
        var guard = SpeechObject.Reserve();
        // The speech object is tied to the guard's audio object by copying that object's ID into
        // Key.
        guard.Key = guardObject.ID;
        var eventTags = new AudioTagCollection();
        // Push replaces any value already held under the speech event key, so the collection
        // carries exactly one speech event.
        eventTags.Push(AudioTags.kSpeechEventPrefix, new WwiseShortID("VO_Greeting"));
        var result = ServiceFacade.Get<SpeechService>().RequestSpeech(eventTags, new WwiseShortID("Guard_Greeting"), guard, guardObject, new LineCallback());
        Console.WriteLine($"Speech request: {result}");

        // 180 frames of 1/60 s each come to 3 simulated seconds; each frame runs the host's frame
        // first and then renders audio.
        for (var frame = 0; frame < 180; ++frame)
        {
            UnityHost.RunFrame(1f / 60f);
            AkSoundEngine.RenderAudio();
        }

        // Counted before the root is destroyed, so the spawned objects are still included.
        Console.WriteLine($"Registered audio objects: {audio.QueryNumRegisteredObjects()}");
        UnityEngine.Object.Destroy(root);
        // Unity defers Object.Destroy to the end of a frame, so one more frame runs to carry the
        // destruction out.
        UnityHost.RunFrame(1f / 60f);
        return 0;
    }
}
