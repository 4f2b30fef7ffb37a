namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The service that knows Wwise objects by name; the audio service only holds on to it.
    /// </summary>
    public class WwiseNameService
    {
    }
}
