namespace Carbon.Audio.Unity
{
    /// <remarks>This MUST match the index for the respective values in AuthoringConstants.lifetimeStages - 1!</remarks>
    public enum AudioEventRequestStage
    {
        /// <summary>
        /// Free is 0, so a default-initialised stage reads Free.
        /// </summary>
        Free,
        Requested,
        Queued,
        Denied,
        Posted,

        // The names the audio service uses.
        New = Free,
        Post = Posted
    }
}
