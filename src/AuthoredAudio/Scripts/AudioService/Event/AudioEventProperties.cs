/*
 * Holds an event's category ID, its own ID and its tags; the indexer forwards a tag-key lookup
 * straight to Tags.
 */
namespace Carbon.Audio.Unity
{
    public class AudioEventProperties
    {
        public readonly WwiseShortID CategoryID;

        public WwiseShortID ID { get; private set; }

        // The tags these properties hold.
        public AudioTagCollection Tags { get; private set; } = new AudioTagCollection();

        public AudioTag this[WwiseShortID tagKey] => Tags[tagKey];
    }
}
