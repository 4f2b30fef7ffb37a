/*
 * Tracks playing IDs per category. AddPlayingID appends the ID to its category's list and maps the
 * playing ID back to that category. RemovePlayingID undoes both and drops the category once its
 * list is empty, so a category is present only while it has playing IDs, kept in add order. Adding
 * a playing ID again, to any category, overwrites its mapping but adds another list entry, and
 * removal then works only from the latest mapping.
 */
using System.Collections.Generic;
using Carbon.Core.Collections;
using Carbon.Core.Collections.Extensions;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// Which category each playing ID counts against, and the active categories with their playing IDs, oldest first.
    /// </summary>
    public class AudioEventCategoryTracker
    {
        public sealed class TrackedEvent
        {
            public WwiseShortID PlayingID;
            public WwiseShortID CategoryID;
        }

        private Dictionary<WwiseShortID, AudioEventCategoryInfo> mCategories = new Dictionary<WwiseShortID, AudioEventCategoryInfo>();
        private Dictionary<WwiseShortID, TrackedEvent> mEvents = new Dictionary<WwiseShortID, TrackedEvent>();

        public DictionaryExtensions.KeyIterator<WwiseShortID, AudioEventCategoryInfo> ActiveCategories => mCategories.IterateKeys();

        /// <summary>
        /// Discards all tracking; numCategories only presizes the new map.
        /// </summary>
        public void Init(int numCategories)
        {
            mCategories = new Dictionary<WwiseShortID, AudioEventCategoryInfo>(numCategories);
            mEvents.Clear();
        }

        /// <summary>
        /// Returns null for an untracked playing ID.
        /// </summary>
        public TrackedEvent GetProjectEvent(WwiseShortID playingID) => mEvents.TryGetValue(playingID, out var tracked) ? tracked : null;

        /// <summary>The active category's info; an inactive category gets a fresh one that is not kept.</summary>
        public AudioEventCategoryInfo GetCategoryInfo(WwiseShortID categoryID) =>
            mCategories.TryGetValue(categoryID, out var info) ? info : new AudioEventCategoryInfo();

        public void AddPlayingID(WwiseShortID playingID, WwiseShortID categoryID)
        {
            if (mCategories.TryGetValue(categoryID, out var info) == false)
            {
                // A category enters the map with its first playing ID.
                mCategories.Add(categoryID, info = new AudioEventCategoryInfo());
            }

            info.PlayingIDs.Add(playingID);
            mEvents[playingID] = new TrackedEvent { PlayingID = playingID, CategoryID = categoryID };
        }

        public void RemovePlayingID(WwiseShortID playingID)
        {
            // An unknown playing ID is ignored. Emptying a category removes it, so it drops out of
            // ActiveCategories.
            if (mEvents.Remove(playingID, out var tracked) && mCategories.TryGetValue(tracked.CategoryID, out var info))
            {
                info.PlayingIDs.Remove(playingID);
                if (info.PlayingIDs.Count == 0)
                {
                    mCategories.Remove(tracked.CategoryID);
                }
            }
        }

        public int GetNumEventsInCategory(WwiseShortID categoryID) =>
            mCategories.TryGetValue(categoryID, out var info) ? info.PlayingIDs.Count : 0;

        public void GetPlayingIDsInCategory(WwiseShortID categoryID, Collection<WwiseShortID> playingIDs)
        {
            // The caller's collection is cleared first, so it ends empty for an inactive category.
            playingIDs.Clear();
            if (mCategories.TryGetValue(categoryID, out var info))
            {
                playingIDs.AddRange(info.PlayingIDs);
            }
        }

        /// <summary>
        /// Index 0 is the earliest-added playing ID still tracked, and present categories are never
        /// empty; an inactive category gives WwiseShortID.None.
        /// </summary>
        public WwiseShortID GetOldestPlayingIDInCategory(WwiseShortID categoryID) =>
            mCategories.TryGetValue(categoryID, out var info) ? info.PlayingIDs[0] : WwiseShortID.None;

        public bool IsOldestInCategory(WwiseShortID categoryID, WwiseShortID playingID) =>
            GetOldestPlayingIDInCategory(categoryID) == playingID;
    }
}
