namespace Carbon.Audio.Unity
{
    [System.Flags]
    public enum AudioEventRequestResult
    {
        /// <summary>
        /// Success through DeniedErrorPostingEvent count up implicitly from 0 to 12, so they are
        /// not distinct bits. All stay below 1 &lt;&lt; 4 = 16, so none shares a bit with the flags
        /// below.
        /// </summary>
        Success,
        DeniedInvalidEvent,
        DeniedNoProperties,
        DeniedNoCategory,
        DeniedCategoryFull,
        DeniedParentCategoryFull,
        DeniedParentCategoryAndCategoryFull,
        DeniedKilledByCategoryContentionBehaviour,
        DeniedInCooldown,
        DeniedGlobalFrameCapReached,
        DeniedNotInDistanceRange,
        DeniedInMinLifetime,
        DeniedErrorPostingEvent,

        // The results the audio service's validation gives, each its own bit.
        CanPost                     = 1 << 4,
        KillOldestPlayingID         = 1 << 5,
        TooManyEventsInCategory     = 1 << 6,
        TooManyEventsInSibling      = 1 << 7,
        /// <summary>
        /// Same bit as TooManyEventsInSibling; the two names are interchangeable.
        /// </summary>
        SiblingExists               = TooManyEventsInSibling,
        AudioObjectQueuedForDespawn = 1 << 8,
        AudioObjectDespawned        = 1 << 9,
        AudioObjectHasMaxPostedIDs  = 1 << 10,
        EventInvalid                = 1 << 11,
        AudioObjectHasNoRadius      = 1 << 12,
        CategoryNotFound            = 1 << 13,
        DirectCategoryGroupPost     = 1 << 14,

        // What a failed request still requires: wait and retry, or kill the oldest event and post.
        PlayNoKill                  = TooManyEventsInCategory | TooManyEventsInSibling,
        PlayAndKill                 = KillOldestPlayingID,
        /// <summary>
        /// Covers bits 5 to 7: 32 + 64 + 128 = 224.
        /// </summary>
        Play                        = PlayNoKill | PlayAndKill
    }
}
