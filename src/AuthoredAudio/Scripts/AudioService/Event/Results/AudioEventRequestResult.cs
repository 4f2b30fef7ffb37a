namespace Carbon.Audio.Unity
{
    public enum AudioEventRequestResult
    {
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
        DeniedErrorPostingEvent
    }
}
