/*
 * Releasable callback told either that an event request went through, with its ID, or was denied.
 */
namespace Carbon.Audio.Unity
{
    public interface IRequestedAudioEventCallback : IReleasableAudioEventCallback
    {
        void OnEventRequested(WwiseShortID eventID);

        void OnEventDenied();
    }
}
