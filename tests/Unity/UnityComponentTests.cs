/*
 * Tests the Unity audio components: the virtual listener that moves the shared game listener, the
 * gizmos it draws, and how GUID wrappers and audio tags are written to strings and read back. The
 * listener tests create a TestHost and GameObjects, then call host.Frames to advance time before
 * checking positions. The serialisation tests run Unity's serialisation callbacks through
 * Serialize and Deserialize, which use reflection to read or write each type's single private
 * [SerializeField] string.
 */
using System.Linq;
using System.Reflection;
using Carbon.Audio.Unity;
using Carbon.Core.Services;
using StandIns;
using UnityEngine;
using Xunit;

namespace Carbon.Audio.Tests
{
    public class UnityComponentTests
    {
        [Fact]
        public void VirtualListenerKeepsTheGameListenerAtItsTargetWhileEnabled()
        {
            using var host = new TestHost();
            var listener = ServiceFacade.Get<IAudioService>().Listener;
            var camera = new GameObject("Camera");
            camera.transform.position = new Vector3(4, 0, 0);
            // Adding the component also adds a GlobalAudioListener and moves the listener to the
            // camera's (4,0,0) at once, before any frame runs.
            var virtualListener = camera.AddComponent<VirtualAudioListener>();
            Assert.NotNull(camera.GetComponent<GlobalAudioListener>());
            Assert.Equal(new Vector3(4, 0, 0), listener.Position);

            var player = new GameObject("Player");
            virtualListener.follow = player;
            virtualListener.offsetFromFollow = new Vector3(0, 2, 0);
            player.transform.position = new Vector3(1, 0, 1);
            // The expected (1,2,1) is the player's (1,0,1) plus the (0,2,0) offset, reached after
            // two frames.
            host.Frames(2);
            Assert.Equal(new Vector3(1, 2, 1), listener.Position);
            // The sound engine's position for the first child under the listener's parent must
            // match, so the move reaches the engine as well.
            Assert.True(AkSoundEngine.TryGetObjectPosition(listener.Transform.Parent.GetChild(0).gameObject, out var heard, out _, out _));
            Assert.Equal(new Vector3(1, 2, 1), heard);

            // While disabled, the listener stays at (1,2,1) even though the player moves.
            virtualListener.enabled = false;
            player.transform.position = new Vector3(5, 0, 5);
            host.Frames(2);
            Assert.Equal(new Vector3(1, 2, 1), listener.Position);

            virtualListener.enabled = true;
            // Re-enabling snaps to (5,0,5) plus (0,2,0) without running a frame.
            Assert.Equal(new Vector3(5, 2, 5), listener.Position);

            var target = new GameObject("Target");
            target.transform.position = new Vector3(0, 0, 9);
            // Once a target is set, the listener ends at the target's (0,0,9) rather than at
            // follow plus offset.
            virtualListener.target = target;
            host.Frames(1);
            Assert.Equal(new Vector3(0, 0, 9), listener.Position);
        }

        [Fact]
        public void VirtualListenerDrawsItsFollowAndTargetGizmos()
        {
            using var host = new TestHost();
            var camera = new GameObject("Camera");
            var virtualListener = camera.AddComponent<VirtualAudioListener>();
            // With neither follow nor target set, nothing is drawn.
            virtualListener.OnDrawGizmos();
            Assert.Empty(UnityHost.GizmoCalls);

            virtualListener.follow = new GameObject("Player");
            virtualListener.follow.transform.position = new Vector3(1, 0, 0);
            virtualListener.offsetFromFollow = new Vector3(0, 1, 0);
            virtualListener.target = new GameObject("Target");
            virtualListener.target.transform.position = new Vector3(0, 0, 3);
            virtualListener.OnDrawGizmos();

            // follow is (1,0,0) plus the (0,1,0) offset, and the camera sits at the origin, so the
            // first line starts at Vector3.zero.
            Vector3 follow = new Vector3(1, 1, 0), target = new Vector3(0, 0, 3);
            Assert.Equal(new[]
            {
                new GizmoCall("WireSphere", Color.green, follow, follow, .25f),
                new GizmoCall("Line", Color.green, Vector3.zero, follow, 0f),
                new GizmoCall("WireSphere", Color.cyan, target, target, .25f),
                new GizmoCall("Line", Color.yellow, follow, target, 0f),
            }, UnityHost.GizmoCalls);
        }

        [Fact]
        public void WrapperAndTagSerialiseTheirSixFieldGuidAndReadItBack()
        {
            // Several values exceed the signed 32-bit and 64-bit maxima, so the round trip covers
            // values past those limits.
            var guid = new WwiseGUID(3000000000, 4000000000, 65535, 40000, 10000000000000000000, 2500000000);
            var wrapper = new UnityWwiseObjectIDWrapper { WwiseObjectIDWrapper = new WwiseObjectIDWrapper(guid) };
            var text = Serialize(wrapper);
            Assert.Equal(6, text.Split(':').Length);
            Assert.Equal(guid, Deserialize<UnityWwiseObjectIDWrapper>(text).WwiseObjectIDWrapper.Guid);

            var tag = new AudioTag(new WwiseShortID("Mood"), new WwiseShortID("Calm"));
            text = Serialize(new UnityAudioTag { Tag = tag });
            Assert.Equal(6, text.Split(':').Length);
            Assert.Equal(tag, Deserialize<UnityAudioTag>(text).Tag);
        }

        [Fact]
        public void TooFewFieldsReadAsInvalidAndAGivenNameIsWritten()
        {
            // Five fields are too few, so reading gives WwiseGUID.Invalid; a two-field tag
            // likewise gives AudioTag.InvalidTag.
            Assert.Equal(WwiseGUID.Invalid, Deserialize<UnityWwiseObjectIDWrapper>("1:2:3:4:5").WwiseObjectIDWrapper.Guid);
            Assert.Equal(AudioTag.InvalidTag, Deserialize<UnityAudioTag>("1:2").Tag);

            var tag = new AudioTag(new WwiseShortID("Mood"), new WwiseShortID("Calm"));
            // When a name is supplied, ToString returns that name unchanged for both types.
            Assert.Equal("Mood/Calm", UnityAudioTag.ToString(tag, "Mood/Calm"));
            Assert.Equal("Play_VO", UnityWwiseObjectIDWrapper.ToString(tag.RawValue.AsWwiseObjectIDWrapper(), "Play_VO"));
        }

        // Plays Unity's serialiser: the callback, then the [SerializeField] string.
        private static string Serialize<T>(T value) where T : ISerializationCallbackReceiver
        {
            // Boxing once means the callback and GetValue act on the same instance; for a struct,
            // a callback through a separate copy would leave the read field unchanged.
            object boxed = value;
            ((ISerializationCallbackReceiver)boxed).OnBeforeSerialize();
            return (string)SerializedField<T>().GetValue(boxed);
        }

        private static T Deserialize<T>(string text) where T : ISerializationCallbackReceiver, new()
        {
            // SetValue on the box changes the boxed value itself, and the callback then runs on
            // that same box before it is unboxed.
            object boxed = new T();
            SerializedField<T>().SetValue(boxed, text);
            ((ISerializationCallbackReceiver)boxed).OnAfterDeserialize();
            return (T)boxed;
        }

        /// <summary>
        /// Single throws unless exactly one non-public instance field carries SerializeField.
        /// </summary>
        private static FieldInfo SerializedField<T>() =>
            typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(f => f.IsDefined(typeof(SerializeField)));
    }
}
