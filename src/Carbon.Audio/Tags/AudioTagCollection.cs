using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Carbon.Audio
{
    /// <summary>
    /// A set of audio tags with one value per key.
    /// </summary>
    public class AudioTagCollection : IAudioTagContainer, IEnumerable<AudioTag>
    {
        private readonly List<AudioTag> mTags;

        public AudioTagCollection() : this(8)
        {
        }

        public AudioTagCollection(int capacity)
        {
            mTags = new List<AudioTag>(capacity);
        }

        public int Count => mTags.Count;

        public AudioTag this[WwiseShortID key] => SearchForPrefix(key);

        public void Clear() => mTags.Clear();

        /// <summary>Sets the value of a key, replacing the one it had.</summary>
        public void Push(WwiseShortID key, WwiseShortID value)
        {
            var index = IndexOf(key);
            if (index < 0)
            {
                mTags.Add(new AudioTag(key, value));
            }
            else
            {
                mTags[index] = new AudioTag(key, value);
            }
        }

        public bool Remove(WwiseShortID key)
        {
            var index = IndexOf(key);
            if (index >= 0)
            {
                mTags.RemoveAt(index);
            }

            return index >= 0;
        }

        /// <summary>Copies every tag of other in, replacing the values of keys both have.</summary>
        public void Overwrite(AudioTagCollection other)
        {
            foreach (var tag in other.mTags)
            {
                Push(tag.Key, tag.Value);
            }
        }

        /// <summary>Copies in the tags of other whose keys are not here yet.</summary>
        public void MergeWith(AudioTagCollection other)
        {
            foreach (var tag in other.mTags)
            {
                if (HasKey(tag.Key) == false)
                {
                    mTags.Add(tag);
                }
            }
        }

        /// <summary>Writes these tags into list and returns it.</summary>
        public AudioTagCollection ToList(AudioTagCollection list)
        {
            list.Overwrite(this);
            return list;
        }

        public bool HasKey(WwiseShortID key) => IndexOf(key) >= 0;

        /// <summary>The tag filed under the key (the part before the value), or AudioTag.InvalidTag.</summary>
        public AudioTag SearchForPrefix(WwiseShortID key)
        {
            var index = IndexOf(key);
            return index < 0 ? AudioTag.InvalidTag : mTags[index];
        }

        public bool TryGetTagForKey(WwiseShortID tagKey, out AudioTag tag)
        {
            tag = SearchForPrefix(tagKey);
            return tag != AudioTag.InvalidTag;
        }

        public List<AudioTag>.Enumerator GetEnumerator() => mTags.GetEnumerator();

        IEnumerator<AudioTag> IEnumerable<AudioTag>.GetEnumerator() => mTags.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => mTags.GetEnumerator();

        // No braces: the speech service hands interpolated text on as a format string.
        public override string ToString()
        {
            var text = new StringBuilder("[");
            for (var i = 0; i < mTags.Count; ++i)
            {
                text.Append(i == 0 ? "" : ", ").Append(mTags[i]);
            }

            return text.Append(']').ToString();
        }

        private int IndexOf(WwiseShortID key)
        {
            for (var i = 0; i < mTags.Count; ++i)
            {
                if (mTags[i].Key == key)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
