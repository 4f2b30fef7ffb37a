using System;
using Carbon.Core.Collections;
using Carbon.Core.Pooling;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// Every live request, from its creation until it is denied or its event has ended.
    /// </summary>
    public class PendingAudioEventRequests : Collection<AudioEventRequest>
    {
        public PendingAudioEventRequests(ObjectPool<AudioEventRequest> pool)
        {
            Pool = pool;
        }

        /// <summary>The pool the requests come from and go back to.</summary>
        public ObjectPool<AudioEventRequest> Pool { get; }

        public AudioEventRequest Create()
        {
            var request = Pool.Spawn();
            Add(request);
            return request;
        }

        /// <summary>
        /// Removes the requests whose audio object's ID the predicate accepts (and, when one is given, for that event),
        /// handing each to onRemoved.
        /// </summary>
        public void RemoveIf(ulong audioObjectID, Func<ulong, bool> isFromAudioObject, Action<AudioEventRequest> onRemoved,
                             WwiseShortID eventID = default)
        {
            for (var i = Count - 1; i >= 0; --i)
            {
                var request = this[i];
                if (request.AudioObject.ID == audioObjectID && isFromAudioObject(audioObjectID)
                    && (eventID == WwiseShortID.None || request.Event == eventID))
                {
                    RemoveAt(i);
                    onRemoved(request);
                }
            }
        }
    }
}
