namespace Carbon.Audio.Unity
{
    public static class AudioConstants
    {
        // how far ahead of its start a queued speech request may be played
        public const float kSpeechRequestShiftBeforeSeconds = 0.5f;
    }
}
