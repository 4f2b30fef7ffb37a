namespace Carbon.Audio
{
    /// <summary>
    /// The tag keys the audio code searches for.
    /// </summary>
    public static class AudioTags
    {
        public static readonly WwiseShortID kSpeechEventPrefix = new WwiseShortID("SpeechEvent");
        public static readonly WwiseShortID kAllLocalizedFilesPrefix = new WwiseShortID("AllLocalizedFiles");
    }
}
