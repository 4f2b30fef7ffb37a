/*
 * Read-only settings for one speech event: its priority, probability, cooldowns, queue lifetime,
 * global-priority blocking value, playback event and tags, plus default constants.
 */
#region

#endregion

namespace Carbon.Audio.Unity {
    public class SpeechEventProperties {
        public WwiseShortID ID { get; private set; }
        /// <summary>
        /// Higher wins in QueuedSpeechRequest ordering, and SpeechEventTracker keeps the highest
        /// value among active events.
        /// </summary>
        public int Priority { get; private set; }
        public int Probability { get; private set; }
        public float Cooldown { get; private set; }
        /// <summary>
        /// In seconds; QueuedSpeechRequest multiplies it by 1000 to match its millisecond queue
        /// time.
        /// </summary>
        public float QueueLifetime { get; private set; }
        public int BlockedByGlobalPriority { get; private set; }
        public WwiseShortID PlaybackEvent { get; private set; }
        public float MinCooldown { get; private set; }
        public AudioTagCollection Tags { get; private set; }
        /// <summary>
        /// Alias of ID; both names return the same value.
        /// </summary>
        public WwiseShortID EventID => ID;

        public const int kDefaultPriority		= 0;
        public const int kDefaultProbability	= 0;
        public const float kDefaultCooldown		= 0f;
        public const float kDefaultQueueLifetime = 0f;
        public const int kUnblockable			= -1;
    }
}
