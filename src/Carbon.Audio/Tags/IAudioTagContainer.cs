using Carbon.Core.Collections;

namespace Carbon.Audio
{
    public interface IAudioTagContainer
    {
        bool TryGetTagForKey(WwiseShortID tagKey, out AudioTag tag);
    }

    public static class AudioTagContainerExtensions
    {
        /// <summary>
        /// Drops the single tags a container holds (a tag collection is emptied) when its owner lets it go.
        /// </summary>
        public static void NullSingletons(this IAudioTagContainer container)
        {
            if (container is AudioTagCollection tags)
            {
                tags.Clear();
            }
        }

        /// <summary>
        /// Looks the key up in every tag container the collection holds.
        /// </summary>
        public static bool TryGetTagForKey(this TypedObjectCollection objects, WwiseShortID tagKey, out AudioTag tag)
        {
            foreach (var obj in objects)
            {
                if (obj is IAudioTagContainer container && container.TryGetTagForKey(tagKey, out tag))
                {
                    return true;
                }
            }

            tag = AudioTag.InvalidTag;
            return false;
        }
    }
}
