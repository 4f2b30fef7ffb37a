namespace Carbon.Audio.Unity
{
    /// <summary>
    /// A callback handed in with an event request. It hears of the request through whichever of
    /// IRequestedAudioEventCallback, IActiveAudioEventCallback, IReleasableAudioEventCallback and
    /// IAudioEventDurationCallback it implements.
    /// </summary>
    public interface IAudioEventCallback
    {
    }

    public static class AudioEventCallbackExtensions
    {
        /// <summary>
        /// Tells a callback that its request will never play: denied if it hears requests, else released.
        /// </summary>
        public static void Abandon(this IAudioEventCallback callback)
        {
            if (callback is IRequestedAudioEventCallback requested)
            {
                requested.OnEventDenied();
            }
            else if (callback is IReleasableAudioEventCallback releasable)
            {
                releasable.OnEventReleased();
            }
        }
    }
}
