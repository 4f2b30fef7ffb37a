/*
 * The component holds no audio state of its own: every property and method forwards to the object
 * it spawned, so setting Position here goes through that object's setter. An IAudioService must be
 * registered with ServiceFacade before Awake, because Get throws otherwise. Members used before
 * Awake fail on the unset field.
 */
using Carbon.Core.Collections.Extensions;
using Carbon.Core.Services;
using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// An audio object as a component: on Awake it spawns its audio object from the audio service, under this
    /// GameObject's transform, and stands for it.
    /// </summary>
    public abstract class AudioObjectBase : MonoBehaviour, IAudioObject
    {
        /// <summary>
        /// Set once in Awake and never replaced; this component does not despawn it.
        /// </summary>
        private IAudioObject mAudioObject;

        public void Awake()
        {
            // Here name is the Unity object's name property, so the spawned object is named after
            // this GameObject.
            mAudioObject = ServiceFacade.Get<IAudioService>().SpawnAudioObject(transform, name);
        }

        public Transform Parent { get => mAudioObject.Parent; set => mAudioObject.Parent = value; }
        /// <summary>
        /// InstanceID and ID come from the spawned object, not from this component's own Unity
        /// instance.
        /// </summary>
        public ulong InstanceID => mAudioObject.InstanceID;
        public ulong ID => mAudioObject.ID;
        public string FriendlyName => mAudioObject.FriendlyName;
        public string Name => mAudioObject.Name;
        public AudioObjectTransform Transform => mAudioObject.Transform;
        public bool IsBound => mAudioObject.IsBound;
        public bool FollowListener { get => mAudioObject.FollowListener; set => mAudioObject.FollowListener = value; }
        public bool IsOnScreen { get => mAudioObject.IsOnScreen; set => mAudioObject.IsOnScreen = value; }
        public bool IsSpeechViewPending => mAudioObject.IsSpeechViewPending;
        public int NumPlayingEvents => mAudioObject.NumPlayingEvents;
        public DictionaryExtensions.ValueIterator<WwiseShortID, AudioEvent> Events => mAudioObject.Events;
        public AudioObjectCachedParameterCollection<WwiseShortID> Switches => mAudioObject.Switches;
        public AudioObjectCachedParameterCollection<float> Rtpcs => mAudioObject.Rtpcs;
        public Vector3 Position { get => mAudioObject.Position; set => mAudioObject.Position = value; }
        public Vector3 Forward { get => mAudioObject.Forward; set => mAudioObject.Forward = value; }
        public Vector3 Up { get => mAudioObject.Up; set => mAudioObject.Up = value; }

        public float FindMaxDuration() => mAudioObject.FindMaxDuration();

        public bool TryFindEvent(WwiseShortID playingID, out AudioEvent audioEvent) => mAudioObject.TryFindEvent(playingID, out audioEvent);

        public bool TryGetTagForKey(WwiseShortID tagKey, out AudioTag tag) => mAudioObject.TryGetTagForKey(tagKey, out tag);
    }
}
