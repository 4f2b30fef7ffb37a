/*
 * Reads a JSON list of entries once per filename and groups them under the short ID that idOf
 * gives, keeping file order within each ID. A lookup walks the entries for an ID and returns the
 * first one whose tags agree with the query. With no query or no tag function, the first entry
 * wins.
 */
using System;
using System.Collections.Generic;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// Reads a JSON array of entries into a table by short ID. An id may have several entries that differ by their tags.
    /// </summary>
    public class AudioDatabaseReader<T> : IAudioDatabaseReader<T>
    {
        private readonly Func<T, WwiseShortID> mIDOf;
        /// <summary>
        /// Optional; when null, every query is ignored and TryFind behaves as a plain ID lookup.
        /// </summary>
        private readonly Func<T, AudioTagCollection> mTagsOf;
        private readonly Dictionary<WwiseShortID, List<T>> mEntries = new Dictionary<WwiseShortID, List<T>>();
        private string mLoadedFilename;

        public AudioDatabaseReader(Func<T, WwiseShortID> idOf, Func<T, AudioTagCollection> tagsOf = null)
        {
            mIDOf = idOf;
            mTagsOf = tagsOf;
        }

        public void LoadIfNotLoaded(string filename)
        {
            if (filename == mLoadedFilename)
            {
                return;
            }

            // Cleared before reading; if the read throws, the table stays empty and the filename
            // is not recorded, so the next call tries again.
            mEntries.Clear();
            foreach (var entry in AudioJson.Read<List<T>>(filename))
            {
                var id = mIDOf(entry);
                if (mEntries.TryGetValue(id, out var entries) == false)
                {
                    mEntries.Add(id, entries = new List<T>());
                }

                entries.Add(entry);
            }

            mLoadedFilename = filename;
        }

        /// <summary>
        /// Gives default(T) when the ID has no entry, which can't be told apart from a stored
        /// default value.
        /// </summary>
        public T Find(WwiseShortID id) => TryFind(id, out var value) ? value : default;

        public bool TryFind(WwiseShortID id, out T value) => TryFind(id, null, out value);

        public bool TryFind(WwiseShortID id, AudioTagCollection query, out T value)
        {
            if (mEntries.TryGetValue(id, out var entries))
            {
                foreach (var entry in entries)
                {
                    // Example: an entry tagged {Surface:Wood} matches a query {Surface:Wood,
                    // Weather:Rain} but not {Surface:Stone}; an entry with no tags matches any
                    // query.
                    if (query == null || mTagsOf == null || Agrees(mTagsOf(entry), query))
                    {
                        value = entry;
                        return true;
                    }
                }
            }

            value = default;
            return false;
        }

        private static bool Agrees(AudioTagCollection tags, AudioTagCollection query)
        {
            foreach (var tag in tags)
            {
                // Only keys the entry has are checked, and a key the query lacks is skipped, so
                // extra keys in the query never reject an entry.
                if (query.TryGetTagForKey(tag.Key, out var asked) && asked.Value != tag.Value)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
