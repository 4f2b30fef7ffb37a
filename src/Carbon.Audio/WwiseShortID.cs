/*
 * Wraps a 32-bit Wwise ID built from a raw number, from a name hashed by the sound engine, or from
 * an AudioTag. Equality, hashing and text all use only the number.
 */
using System;

namespace Carbon.Audio
{
    /// <summary>
    /// A Wwise short ID: the 32-bit FNV-1 hash of an object's lower-cased name, as the sound engine computes it.
    /// </summary>
    public readonly struct WwiseShortID : IEquatable<WwiseShortID>
    {
        public static readonly WwiseShortID None = new WwiseShortID(0u);

        public readonly uint ID;

        public WwiseShortID(uint id)
        {
            ID = id;
        }

        public WwiseShortID(string name)
        {
            // A null or empty name gives 0, equal to None, without calling the engine.
            ID = string.IsNullOrEmpty(name) ? 0u : AkSoundEngine.GetIDFromString(name);
        }

        public WwiseShortID(AudioTag tag)
        {
            // Takes the tag's value, not its key: a tag Surface:Wood gives the ID of Wood.
            ID = tag.Value.ID;
        }

        public string String => ID.ToString();

        /// <summary>
        /// Lets a bare uint such as 0u be passed wherever an ID is expected.
        /// </summary>
        public static implicit operator WwiseShortID(uint id) => new WwiseShortID(id);

        public static bool operator ==(WwiseShortID a, WwiseShortID b) => a.ID == b.ID;

        public static bool operator !=(WwiseShortID a, WwiseShortID b) => a.ID != b.ID;

        public bool Equals(WwiseShortID other) => ID == other.ID;

        public override bool Equals(object obj) => obj is WwiseShortID other && Equals(other);

        public override int GetHashCode() => (int)ID;

        /// <summary>
        /// Prints the decimal number, not the name, since the name can't be recovered from its
        /// hash.
        /// </summary>
        public override string ToString() => String;
    }
}
