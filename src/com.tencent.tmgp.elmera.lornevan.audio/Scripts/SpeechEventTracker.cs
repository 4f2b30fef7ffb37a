/*
 * Tracks which speech events are sounding. It keeps a count of playing instances per event ID
 * together with that event's priority, maps each playing ID to its line and its event ID, and
 * holds the highest priority among active events. A start adds the mappings and bumps the count.
 * An end or release removes them and decrements, dropping the event ID at zero and only then
 * recomputing the highest priority. PlayingObjects and ObjectLastPlayedTime are public per-speaker
 * tables keyed by the speaker key.
 */
#region

using System.Collections.Generic;
using System.Runtime.CompilerServices;

#endregion

namespace Carbon.Audio.Unity {
    public class SpeechEventTracker {
        /// <summary>
        /// A struct, so a value read from mActiveEvents is a copy and every change must be stored
        /// back into the dictionary.
        /// </summary>
        private struct ActiveSpeechEventInfo {
            public int NumActiveEvents;
            /// <summary>
            /// Taken from the event's first start and not updated by later starts of the same event
            /// ID.
            /// </summary>
            public int Priority;
        }

        /// <summary>
        /// Initial capacity only; the dictionaries grow past it.
        /// </summary>
        private const int kExpectedMaxSpeechEvents = 128;
        private readonly Dictionary< WwiseShortID, ActiveSpeechEventInfo >	mActiveEvents	= new Dictionary< WwiseShortID, ActiveSpeechEventInfo >( kExpectedMaxSpeechEvents );
        private readonly Dictionary< WwiseShortID, WwiseShortID >			mPlayingIDToPropertiesID		= new Dictionary< WwiseShortID, WwiseShortID >( kExpectedMaxSpeechEvents );
        private readonly Dictionary< WwiseShortID, SpeechLine >				mPlayingIDToSpeechLine			= new Dictionary< WwiseShortID, SpeechLine >( kExpectedMaxSpeechEvents );
        /// <summary>
        /// Stays 0 when nothing is active, since FindHighestPlayingPriority starts from 0.
        /// </summary>
        private int mHighestActivePriority;
        public readonly Dictionary< ulong, QueuedSpeechRequest >			PlayingObjects;
        public readonly Dictionary< ulong, long >							ObjectLastPlayedTime;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpeechEventTracker( int capacity ) {
            PlayingObjects			= new Dictionary< ulong, QueuedSpeechRequest >( capacity );
            ObjectLastPlayedTime	= new Dictionary< ulong, long >( capacity );
        }

        public int HighestActivePriority {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mHighestActivePriority; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventStarted( SpeechEventProperties speechEventProperties, SpeechLine speechLine, WwiseShortID playingID ) {
            // Null properties are ignored without counting or mapping anything.
            if ( speechEventProperties == null ) {
                return;
            }

            if ( mActiveEvents.TryGetValue( speechEventProperties.ID, out ActiveSpeechEventInfo activeEventInfo ) ) {
                ++activeEventInfo.NumActiveEvents;
                // Writes the incremented copy back; without this the stored count would not
                // change.
                mActiveEvents[ speechEventProperties.ID ] = activeEventInfo;
                // Add throws if this playing ID is already mapped, so each playing ID must start
                // once before it ends.
                mPlayingIDToSpeechLine.Add( playingID, speechLine );
                mPlayingIDToPropertiesID.Add( playingID, speechEventProperties.ID );
            } else {
                activeEventInfo.NumActiveEvents = 1;
                activeEventInfo.Priority		= speechEventProperties.Priority;
                mActiveEvents.Add( speechEventProperties.ID, activeEventInfo );
                // Only a newly active event ID can raise the highest priority; an already active
                // one keeps the priority it was added with.
                if ( activeEventInfo.Priority > mHighestActivePriority ) {
                    mHighestActivePriority = activeEventInfo.Priority;
                }
                mPlayingIDToSpeechLine.Add( playingID, speechLine );
                mPlayingIDToPropertiesID.Add( playingID, speechEventProperties.ID );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventEnded( WwiseShortID playingID ) {
            // Events refired repeatedly will create multiple PlayingIDs being mapped 
            // to a given speech line. Since invalid entries do nothing, this means
            // multiple removes will be executed.
            if ( !mPlayingIDToSpeechLine.Remove( playingID ) ) {
                // Unknown or already ended IDs stop here, so the count drops once per playing ID
                // however often end or release is called.
                return;
            }

            // When the last mapping is removed, the event properties have no remaining
            // instances active and we can remove them.
            if ( mPlayingIDToPropertiesID.TryGetValue( playingID, out WwiseShortID eventID ) ) {
                if ( mActiveEvents.TryGetValue( eventID, out ActiveSpeechEventInfo activeEventInfo ) ) {
                    // Example: two instances of one event give a count of 2. The first end leaves
                    // 1 and writes it back; the second reaches 0 and removes the event ID.
                    if ( --activeEventInfo.NumActiveEvents == 0 ) {
                        mActiveEvents.Remove( eventID );
                        // Example: events at priorities 2 and 5 are active, so the highest is 5;
                        // when the priority-5 event's last instance ends, the scan returns 2.
                        mHighestActivePriority = FindHighestPlayingPriority();
                    } else {
                        mActiveEvents[ eventID ] = activeEventInfo;
                    }
                }
                mPlayingIDToPropertiesID.Remove( playingID );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventReleased( WwiseShortID playingID ) {
            // A release does the same bookkeeping as an end.
            OnEventEnded( playingID );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetSpeechLineFromPlayingID( WwiseShortID playingID, out SpeechLine speechLine ) {
            // Succeeds only between a start and the matching end or release.
            return mPlayingIDToSpeechLine.TryGetValue( playingID, out speechLine );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int FindHighestPlayingPriority() {
            // Starting from 0 means an empty table, or one holding only negative priorities,
            // reports 0.
            int currHighestPriority = 0;
            foreach ( KeyValuePair< WwiseShortID, ActiveSpeechEventInfo > eventInfo in mActiveEvents ) {
                if ( eventInfo.Value.Priority > currHighestPriority ) {
                    currHighestPriority = eventInfo.Value.Priority;
                }
            }

            return currHighestPriority;
        }
    }
}
