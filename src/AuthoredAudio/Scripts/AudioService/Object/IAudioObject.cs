/*
 * Contract for an audio emitter that also answers tag lookups through IAudioTagContainer. It
 * exposes placement (parent transform, position, forward and up vectors, on-screen and
 * listener-following flags), identity (instance ID, ID and two names) and its playing events,
 * which TryFindEvent looks up by playing ID.
 */
using UnityEngine;

namespace Carbon.Audio.Unity
{
    using Core;
    using Core.Collections.Extensions;

    public interface IAudioObject : IAudioTagContainer
    {
        Transform Parent { get; set; }

        ulong InstanceID { get; }

        bool IsBound { get; }

        bool FollowListener { get; set; }

        int NumPlayingEvents { get; }

        string FriendlyName { get; }

        /// <summary>
        /// Iterates the values of a dictionary keyed by WwiseShortID, yielding AudioEvent entries.
        /// </summary>
        DictionaryExtensions.ValueIterator<WwiseShortID, AudioEvent> Events { get; }

        /// <summary>
        /// Switch values are cached as WwiseShortID, RTPC values as float.
        /// </summary>
        AudioObjectCachedParameterCollection<WwiseShortID> Switches { get; }

        AudioObjectCachedParameterCollection<float> Rtpcs { get; }

        Vector3 Position { get; set; }

        Vector3 Forward { get; set; }

        Vector3 Up { get; set; }

        bool IsOnScreen { get; set; }

        float FindMaxDuration();

        bool TryFindEvent(WwiseShortID playingID, out AudioEvent audioEvent);

        ulong ID { get; }

        string Name { get; }

        AudioObjectTransform Transform { get; }

        bool IsSpeechViewPending { get; }
    }
}
