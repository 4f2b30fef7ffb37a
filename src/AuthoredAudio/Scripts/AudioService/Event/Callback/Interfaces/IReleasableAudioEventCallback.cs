/*
 * Base callback contract with a single release notification, shared by richer callbacks.
 */
namespace Carbon.Audio.Unity
{
    public interface IReleasableAudioEventCallback
    {
        void OnEventReleased();
    }
}
