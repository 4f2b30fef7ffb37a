using System;

namespace Carbon.Audio
{
    /// <summary>
    /// A key/value pair of Wwise short IDs (e.g. a switch group and one of its switches).
    /// Its raw value is the GUID form the Unity wrappers serialise: key and value in the first two fields.
    /// </summary>
    public readonly struct AudioTag : IEquatable<AudioTag>
    {
        public static readonly AudioTag InvalidTag = default;

        public readonly WwiseShortID Key;
        public readonly WwiseShortID Value;

        public AudioTag(WwiseShortID key, WwiseShortID value)
        {
            Key = key;
            Value = value;
        }

        public WwiseGUID RawValue => new WwiseGUID(Key.ID, Value.ID, 0, 0, 0, 0);

        public static bool operator ==(AudioTag a, AudioTag b) => a.Equals(b);

        public static bool operator !=(AudioTag a, AudioTag b) => !a.Equals(b);

        public bool Equals(AudioTag other) => Key == other.Key && Value == other.Value;

        public override bool Equals(object obj) => obj is AudioTag other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Key, Value);

        public override string ToString() => $"{Key}:{Value}";
    }
}
