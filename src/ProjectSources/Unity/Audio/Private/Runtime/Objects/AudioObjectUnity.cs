namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The audio object component the audio service puts on its own game objects (global, 2D, NIS, music, listener).
    /// </summary>
    public class AudioObjectUnity : AudioObjectBase
    {
    }
}
