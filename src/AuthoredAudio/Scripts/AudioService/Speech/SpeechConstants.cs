/*
 * Sizing constants for the speech pools: every pool starts at 1024 entries and has a growth amount
 * of 256.
 */
namespace Carbon.Audio.Unity
{
    public static class SpeechConstants
    {
        // speech object pool sizes
        public const int kSpeechObjectPoolSize = 1024;
        /// <summary>
        /// Each growth amount is a quarter of its pool's initial size.
        /// </summary>
        public const int kSpeechObjectGrowthAmount = 256;
        public const int kSpeechLineSetPlaybackStatePoolSize = 1024;
        public const int kSpeechLineSetPlaybackStateGrowthAmount = 256;
        public const int kQueuedSpeechRequestPoolSize = 1024;
        public const int kQueuedSpeechRequestGrowthAmount = 256;
        public const int kQueuedSpeechRequestCallbackPoolSize = 1024;
        public const int kQueuedSpeechRequestCallbackGrowthAmount = 256;
    }
}
