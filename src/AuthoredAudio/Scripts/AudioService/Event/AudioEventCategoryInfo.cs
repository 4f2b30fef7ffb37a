using System;
using Carbon.Core.Collections;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// An active category: when it became active and its playing IDs, oldest first.
    /// </summary>
    public class AudioEventCategoryInfo
    {
        public readonly DateTime Created = DateTime.Now;
        public readonly Collection<WwiseShortID> PlayingIDs = new Collection<WwiseShortID>();
    }
}
