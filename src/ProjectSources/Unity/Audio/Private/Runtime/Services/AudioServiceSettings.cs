/*
 * Holds the audio service's defaults: four volume options with their matching Wwise IDs, limits on
 * queued, per-frame and per-object events, the database file names and the authoring-tool
 * connection. The four volume options are gathered into one group, which is raised with whichever
 * of them changed.
 */
using Carbon.Core;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The audio settings, in their plain default form. File names are relative to StreamingAssets.
    /// </summary>
    public class AudioServiceSettings
    {
        /// <summary>
        /// Each volume starts at 1, the top of the 0..1 linear range.
        /// </summary>
        public readonly ConfigFloatVar MasterAudioVolume = new ConfigFloatVar("Volume_Master", 1f);
        public readonly ConfigFloatVar VolumeSfx = new ConfigFloatVar("Volume_SFX", 1f);
        public readonly ConfigFloatVar VolumeMusic = new ConfigFloatVar("Volume_Music", 1f);
        public readonly ConfigFloatVar VolumeSpeech = new ConfigFloatVar("Volume_Speech", 1f);

        // Raised with whichever volume option changed.
        public readonly ConfigFloatVarGroup VolumeOptions;

        /// <summary>
        /// Each ID is built from the same name as its volume option, such as Volume_SFX, so the
        /// option and the Wwise parameter share a name.
        /// </summary>
        public WwiseShortID VolumeMasterEventID = new WwiseShortID("Volume_Master");
        public WwiseShortID VolumeSfxEventID = new WwiseShortID("Volume_SFX");
        public WwiseShortID VolumeMusicEventID = new WwiseShortID("Volume_Music");
        public WwiseShortID VolumeSpeechEventID = new WwiseShortID("Volume_Speech");

        public int MaxQueuedEvents = 256;
        public int MaxEventRequestsPerFrame = 64;
        public int MaxPlayingEventsOnAudioObject = 16;
        public float MaxDistance = 50f;

        public string KeyValuesDBFilename = "KeyValues.json";
        public string AudioEventPropertiesDBFilename = "AudioEventProperties.json";
        public string ProjectEventsFilename = "ProjectEvents.json";
        public string EventCategoriesFilename = "AudioEventCategories.json";
        public string EventPropertiesDBFilename = "SpeechEventProperties.json";
        public string LineSetsDBFilename = "SpeechLineSets.json";
        public int MaxSpeechLinesQueueSize = 4;
        public int MaxAvailableLines = 16;

        // The Wwise authoring tool (WAAPI) on this machine; empty: do not connect.
        public string AuthoringToolAddress = "";
        public uint AuthoringToolPort = 8080;

        public AudioServiceSettings()
        {
            // Built here and not in a field initializer, because C# initializers cannot read other
            // instance fields such as MasterAudioVolume.
            VolumeOptions = new ConfigFloatVarGroup(MasterAudioVolume, VolumeSfx, VolumeMusic, VolumeSpeech);
        }
    }
}
