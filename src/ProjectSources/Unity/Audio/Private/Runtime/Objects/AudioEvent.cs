namespace Carbon.Audio.Unity
{
    /// <summary>
    /// An event playing on an audio object, as the sound engine reported its start.
    /// </summary>
    public class AudioEvent
    {
        public readonly WwiseShortID EventID;
        public readonly WwiseShortID PlayingID;
        public readonly float Duration;

        public AudioEvent(WwiseShortID eventID, WwiseShortID playingID, float duration)
        {
            EventID = eventID;
            PlayingID = playingID;
            Duration = duration;
        }
    }
}
