namespace Carbon.Audio.Unity
{
    /// <summary>
    /// A base for game callbacks that follow a request from request to end; override what you need.
    /// </summary>
    public abstract class RequestedAudioEventCallback : IAudioEventCallback, IRequestedAudioEventCallback, IActiveAudioEventCallback
    {
        public virtual void OnEventRequested(WwiseShortID eventID)
        {
        }

        public virtual void OnEventDenied()
        {
        }

        public virtual void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID)
        {
        }

        public virtual void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID)
        {
        }

        public virtual void OnEventReleased()
        {
        }
    }
}
