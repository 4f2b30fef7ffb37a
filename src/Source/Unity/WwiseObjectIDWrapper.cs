/*
 * Wraps a Wwise GUID as a value type that compares and hashes by the GUID alone, converts it to an
 * audio tag, and hands its text conversions to UnityWwiseObjectIDWrapper.
 */
using System;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// A Wwise object identified by its GUID. Its string form is the one UnityWwiseObjectIDWrapper serialises.
    /// </summary>
    public readonly struct WwiseObjectIDWrapper : IEquatable<WwiseObjectIDWrapper>
    {
        public readonly WwiseGUID Guid;

        public WwiseObjectIDWrapper(WwiseGUID guid)
        {
            Guid = guid;
        }

        /// <summary>
        /// Only Data1 and Data2 go into the tag, so two GUIDs that differ only in their later parts
        /// give equal tags; unchecked keeps a value outside the uint range from throwing in checked
        /// builds.
        /// </summary>
        public AudioTag AsAudioTag() => new AudioTag(unchecked((uint)Guid.Data1), unchecked((uint)Guid.Data2));

        public static WwiseObjectIDWrapper FromString(string stringRepresentation) =>
            UnityWwiseObjectIDWrapper.FromString(stringRepresentation);

        public static string ToString(WwiseObjectIDWrapper wrapper, string humanReadableName) =>
            UnityWwiseObjectIDWrapper.ToString(wrapper, humanReadableName);

        public bool Equals(WwiseObjectIDWrapper other) => Guid.Equals(other.Guid);

        public override bool Equals(object obj) => obj is WwiseObjectIDWrapper other && Equals(other);

        public override int GetHashCode() => Guid.GetHashCode();
    }

    public static class WwiseGUIDExtensions
    {
        public static WwiseObjectIDWrapper AsWwiseObjectIDWrapper(this WwiseGUID guid) => new WwiseObjectIDWrapper(guid);
    }
}
