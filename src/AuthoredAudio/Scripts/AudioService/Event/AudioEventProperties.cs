namespace Carbon.Audio.Unity
{
    public class AudioEventProperties
    {
        public readonly WwiseShortID CategoryID;
    }
}
