using Carbon.Core.Collections;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// A request to post an event on an audio object, from PostEvent until the event ends or is denied.
    /// </summary>
    public class AudioEventRequest
    {
        public WwiseShortID Event { get; set; }
        public WwiseShortID ExternalSourceFileId { get; set; }
        public AudioObjectInternal AudioObject { get; set; }
        public Scratchpad<IAudioEventCallback> Callbacks { get; set; }
        public WwiseShortID CategoryID { get; set; }
        public WwiseShortID PlayingID { get; set; }

        public void Clear()
        {
            Event = WwiseShortID.None;
            ExternalSourceFileId = WwiseShortID.None;
            AudioObject = null;
            Callbacks = null;
            CategoryID = WwiseShortID.None;
            PlayingID = WwiseShortID.None;
        }
    }
}
