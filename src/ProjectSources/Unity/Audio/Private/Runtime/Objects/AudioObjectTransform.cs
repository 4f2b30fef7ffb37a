using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The transform of an audio object's sound-engine game object; its parent is the object's proxy.
    /// </summary>
    public class AudioObjectTransform
    {
        private readonly Transform mTransform;

        public AudioObjectTransform(Transform transform)
        {
            mTransform = transform;
        }

        public Transform Parent => mTransform.parent;

        public void SetParent(Transform parent, bool worldPositionStays) => mTransform.SetParent(parent, worldPositionStays);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) => mTransform.SetPositionAndRotation(position, rotation);
    }
}
