namespace Carbon.Audio.Unity
{
    /// <summary>
    /// What the audio service answers the callbacks of a request it did not post.
    /// </summary>
    public class AudioEventRequestResponse
    {
        public AudioEventRequestResult RequestResult;
        public AudioEventRequestStage RequestStage;
        public IAudioObject AudioObject;
        public AudioTagCollection AudioTags;
    }
}
