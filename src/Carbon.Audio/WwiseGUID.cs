using System;

namespace Carbon.Audio
{
    /// <summary>
    /// A Wwise object GUID in its six serialised fields. The fields are stored signed, so that their decimal
    /// text reads back through int.Parse / long.Parse as UnityWwiseObjectIDWrapper.FromString does.
    /// </summary>
    public readonly struct WwiseGUID : IEquatable<WwiseGUID>
    {
        public static readonly WwiseGUID Invalid = default;

        public readonly int Data1;
        public readonly int Data2;
        public readonly short Data3;
        public readonly short Data4;
        public readonly long Data5;
        public readonly int Data6;

        public WwiseGUID(uint developerGuid, uint id1, ushort id2, ushort id3, ulong id4, uint userGuid)
        {
            Data1 = unchecked((int)developerGuid);
            Data2 = unchecked((int)id1);
            Data3 = unchecked((short)id2);
            Data4 = unchecked((short)id3);
            Data5 = unchecked((long)id4);
            Data6 = unchecked((int)userGuid);
        }

        public bool Equals(WwiseGUID other) => Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3
                                               && Data4 == other.Data4 && Data5 == other.Data5 && Data6 == other.Data6;

        public override bool Equals(object obj) => obj is WwiseGUID other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Data1, Data2, Data3, Data4, Data5, Data6);
    }
}
