namespace Carbon.Audio.Unity
{
    /// <remarks>This MUST match the index for the respective values in AuthoringConstants.lifetimeStages - 1!</remarks>
    public enum AudioEventRequestLifetimeStage
    {
        Free,
        Requested,
        Queued,
        Denied,
        Posted
    }
}
