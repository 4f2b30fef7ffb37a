namespace Carbon.Audio.Unity
{
    /// <summary>
    /// One callback of a posted request, handed to the sound engine's callbacks for its playing ID.
    /// </summary>
    public class AudioEventCallbackData
    {
        public WwiseShortID Event { get; set; }
        public WwiseShortID PlayingID { get; set; }
        public AudioObjectInternal AudioObject { get; set; }
        public IAudioEventCallback AudioEventCallback { get; set; }
    }
}
