namespace Carbon.Audio.Unity
{
    /// <summary>
    /// A category of events: how many may play at once, alone and beside its sibling category, and for how long
    /// the playing ones are kept before a new one may kill them. A group category only holds other categories.
    /// </summary>
    public class AudioEventCategory
    {
        public WwiseShortID ID { get; private set; }
        public WwiseShortID SiblingID { get; private set; }
        public int MinLifetimeMs { get; private set; }
        public int MaxEvents { get; private set; }
        public int MaxEventsInSibling { get; private set; }
        public bool Group { get; private set; }

        public bool IsGroup() => Group;
    }
}
