/*
 * Releasable callback told when a playing instance starts and ends, with event and playing IDs.
 */
namespace Carbon.Audio.Unity
{
    public interface IActiveAudioEventCallback : IReleasableAudioEventCallback
    {
        void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID);

        void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID);
    }
}
