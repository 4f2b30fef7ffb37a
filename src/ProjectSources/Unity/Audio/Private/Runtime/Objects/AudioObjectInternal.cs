/*
 * Each instance builds its own GameObject carrying a WwiseComponent wired to the service's
 * interface, and ID, InstanceID, FriendlyName and Name all read that GameObject. Events are kept
 * by playing ID, and switches and RTPCs by parameter ID. Reset clears these along with the parent
 * and flags, but it leaves the direction requests, frame stamps and DespawnStatus as they are.
 */
using System.Collections.Generic;
using Carbon.Core.Collections.Extensions;
using Carbon.Core.Pooling;
using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// An audio object of the audio service: a sound-engine game object under a proxy that holds its radius.
    /// Position, Forward and Up are requests that the service's next Update carries out.
    /// </summary>
    public class AudioObjectInternal : IAudioObject
    {
        /// <summary>
        /// Supplies the frame number for request stamps and answers the speech-view query by ID.
        /// </summary>
        private readonly AudioService mAudioService;
        private readonly Dictionary<WwiseShortID, AudioEvent> mEvents = new Dictionary<WwiseShortID, AudioEvent>();
        private Vector3 mPosition;
        /// <summary>
        /// Forward and Up start at Unity's unit axes rather than zero, so an unmoved object reports
        /// the facing (0,0,1) and the up (0,1,0).
        /// </summary>
        private Vector3 mForward = Vector3.forward;
        private Vector3 mUp = Vector3.up;

        public AudioObjectInternal(AudioService audioService)
        {
            mAudioService = audioService;
            // Each construction adds a new GameObject named AudioObject to the scene.
            WwiseComponent = new GameObject("AudioObject").AddComponent<WwiseComponent>();
            WwiseComponent.Interface = audioService.WwiseInterface;
            Transform = new AudioObjectTransform(WwiseComponent.transform);
        }

        public WwiseComponent WwiseComponent { get; }

        public AudioObjectTransform Transform { get; }

        /// <summary>
        /// Unity instance IDs are ints, and a negative one wraps to a large ulong in this cast; for
        /// example, -2 becomes 18446744073709551614.
        /// </summary>
        public ulong InstanceID => (ulong)WwiseComponent.GameObject.GetInstanceID();

        public ulong ID => InstanceID;

        public string FriendlyName => WwiseComponent.GameObject.name;

        public string Name => FriendlyName;

        public Transform Parent { get; set; }

        public Matrix4x4 LocalToWorldMatrix { get; set; }

        public DespawnStatus DespawnStatus { get; set; }

        /// <summary>
        /// Only Active counts as bound. A default-initialised DespawnStatus is Active, because it
        /// is the enum's first member.
        /// </summary>
        public bool IsBound => DespawnStatus == DespawnStatus.Active;

        public bool FollowListener { get; set; }

        public bool IsOnScreen { get; set; }

        public bool IsSpeechViewPending => mAudioService.IsSpeechViewPending(ID);

        public Vector3 Position
        {
            get => mPosition;
            // Each set records the service's current frame, even when the value is unchanged.
            set { mPosition = value; LastRequestedPositionFrame = mAudioService.FrameNumber; }
        }

        public Vector3 Forward
        {
            get => mForward;
            set { mForward = value; LastRequestedForwardFrame = mAudioService.FrameNumber; }
        }

        public Vector3 Up
        {
            get => mUp;
            set { mUp = value; LastRequestedUpFrame = mAudioService.FrameNumber; }
        }

        public Vector3 LastRequestedPositionTransform { get; set; }
        public Vector3 LastRequestedForwardTransform { get; set; }
        public Vector3 LastRequestedUpTransform { get; set; }
        public int LastRequestedPositionFrame { get; set; }
        public int LastRequestedForwardFrame { get; set; }
        public int LastRequestedUpFrame { get; set; }

        public int NumPlayingEvents => mEvents.Count;

        public DictionaryExtensions.ValueIterator<WwiseShortID, AudioEvent> Events => mEvents.IterateValues();

        public AudioObjectCachedParameterCollection<WwiseShortID> Switches { get; } = new AudioObjectCachedParameterCollection<WwiseShortID>();

        public AudioObjectCachedParameterCollection<float> Rtpcs { get; } = new AudioObjectCachedParameterCollection<float>();

        public float FindMaxDuration()
        {
            // Returns the longest duration among playing events, or 0 when none are playing. For
            // example, durations 1.5 and 4 give 4. Negative durations never beat the starting 0.
            var maxDuration = 0f;
            foreach (var audioEvent in mEvents.Values)
            {
                maxDuration = audioEvent.Duration > maxDuration ? audioEvent.Duration : maxDuration;
            }

            return maxDuration;
        }

        public bool TryFindEvent(WwiseShortID playingID, out AudioEvent audioEvent) => mEvents.TryGetValue(playingID, out audioEvent);

        // A switch set on the object is its tag: the switch group is the key.
        public bool TryGetTagForKey(WwiseShortID tagKey, out AudioTag tag)
        {
            // An unset group returns false with AudioTag.InvalidTag in tag.
            var found = Switches.TryGet(tagKey, out var switchValue);
            tag = found ? new AudioTag(tagKey, switchValue) : AudioTag.InvalidTag;
            return found;
        }

        /// <summary>
        /// Events are keyed by playing ID, so adding one whose playing ID is already present
        /// replaces the earlier event.
        /// </summary>
        public void AddEvent(AudioEvent audioEvent) => mEvents[audioEvent.PlayingID] = audioEvent;

        /// <summary>
        /// Removing a playing ID that is not present does nothing.
        /// </summary>
        public void RemoveEvent(WwiseShortID playingID) => mEvents.Remove(playingID);

        /// <summary>Forgets what was playing and set, for the next user of this pooled object.</summary>
        public void Reset()
        {
            mEvents.Clear();
            Switches.Clear();
            Rtpcs.Clear();
            Parent = null;
            FollowListener = false;
            IsOnScreen = false;
        }

        public override string ToString() => $"{Name} ({ID})";
    }
}
