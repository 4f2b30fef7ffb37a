/*
 * Wraps a string as a value type compared with ordinal, case-sensitive equality. A default Name
 * holds null, equals other null Names and hashes to 0.
 */
using System;

namespace Carbon.Core
{
    public readonly struct Name : IEquatable<Name>
    {
        public Name(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool Equals(Name other) => string.Equals(Value, other.Value, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is Name other && Equals(other);
        public override int GetHashCode() => Value == null ? 0 : StringComparer.Ordinal.GetHashCode(Value);
        public override string ToString() => Value;
        public static bool operator ==(Name a, Name b) => a.Equals(b);
        public static bool operator !=(Name a, Name b) => !a.Equals(b);
    }
}
