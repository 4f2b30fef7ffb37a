namespace Carbon.Audio.Unity
{
    /// <summary>
    /// An event of the Wwise project: its category, the bank that holds it and its tags.
    /// </summary>
    public class WwiseProjectEvent
    {
        public WwiseShortID ID { get; private set; }
        public WwiseShortID CategoryID { get; private set; }
        public string Bank { get; private set; }
        /// <summary>
        /// Starts as an empty collection, so Tags is never null on a new instance.
        /// </summary>
        public AudioTagCollection Tags { get; private set; } = new AudioTagCollection();
    }
}
