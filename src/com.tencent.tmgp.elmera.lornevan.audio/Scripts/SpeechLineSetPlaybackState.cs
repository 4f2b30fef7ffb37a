/*
 * Declares a class with no members or behaviour of its own.
 */
namespace Carbon.Audio.Unity {
    public class SpeechLineSetPlaybackState {
    }
}
