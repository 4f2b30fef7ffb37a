/*
 * Callback that receives a duration in seconds or other units for a playing ID.
 */
namespace Carbon.Audio.Unity
{
    public interface IAudioEventDurationCallback
    {
        void OnEventDuration(WwiseShortID playingID, float duration);
    }
}
