using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The component on an audio object's sound-engine game object. After the frame's updates it sends the object's
    /// position and orientation to the sound engine when they changed.
    /// </summary>
    public class WwiseComponent : MonoBehaviour
    {
        private Vector3 mSentPosition;
        private Vector3 mSentForward;
        private Vector3 mSentUp;

        public WwiseInterface Interface { get; set; }

        public GameObject GameObject => gameObject;

        public void SetActive(bool active) => gameObject.SetActive(active);

        public void LateUpdate()
        {
            var objectTransform = transform;
            if (objectTransform.position != mSentPosition || objectTransform.forward != mSentForward || objectTransform.up != mSentUp)
            {
                mSentPosition = objectTransform.position;
                mSentForward = objectTransform.forward;
                mSentUp = objectTransform.up;
                Interface.SetPosition(gameObject, mSentPosition, mSentForward, mSentUp);
            }
        }
    }
}
