/*
 * Gives Unity a serializable form of a WwiseObjectIDWrapper by keeping its GUID as six
 * colon-separated numbers in a string field. OnBeforeSerialize writes it with ToString and an
 * empty name, and OnAfterDeserialize parses it back with FromString.
 */
using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using UnityEngine;
namespace Carbon.Audio.Unity {
[Serializable]
public struct UnityWwiseObjectIDWrapper : ISerializationCallbackReceiver
{
  public static readonly UnityWwiseObjectIDWrapper None =
      new UnityWwiseObjectIDWrapper { WwiseObjectIDWrapper = new WwiseObjectIDWrapper(WwiseGUID.Invalid) };

  [SerializeField]
  private string WwiseGuid;

  private const char kSeparator = ':';

  private WwiseObjectIDWrapper mWwiseObjectIDWrapper;

  public WwiseObjectIDWrapper WwiseObjectIDWrapper {
  [MethodImpl(MethodImplOptions.NoInlining)]
  get {
    return mWwiseObjectIDWrapper;
  }
  [MethodImpl(MethodImplOptions.NoInlining)]
  set {
    mWwiseObjectIDWrapper = value;
  }
}

  [MethodImpl(MethodImplOptions.NoInlining)]
  public static WwiseObjectIDWrapper FromString(string stringRepresentation)
  {
    var tokens = stringRepresentation.Split(kSeparator);

    // Fewer than six tokens, including an empty string (which splits into one token), yield a
    // wrapper around WwiseGUID.Invalid. Tokens after the sixth are ignored.
    if (tokens.Length < 6)
      return new WwiseObjectIDWrapper(WwiseGUID.Invalid);

    // Each token is parsed as a signed number and then reinterpreted, so "-1" becomes 4294967295
    // as uint. A token that is not numeric, or falls outside the signed range, makes Parse throw.
    var developerGuid = (uint)int.Parse(tokens[0]);
    var id1 = (uint)int.Parse(tokens[1]);
    var id2 = (ushort)int.Parse(tokens[2]);
    var id3 = (ushort)int.Parse(tokens[3]);
    var id4 = (ulong)long.Parse(tokens[4]);
    var userGuid = (uint)int.Parse(tokens[5]);

    return new
      WwiseObjectIDWrapper(new WwiseGUID(developerGuid, id1, id2, id3, id4, userGuid));
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public static string ToString(WwiseObjectIDWrapper wrapper,
                                [CanBeNull] string humanReadableName)
  {
    // A non-empty humanReadableName is returned instead of the numbers. Without one the result
    // looks like "1:2:3:4:5:6", which FromString reads back.
    var tokens = string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                               wrapper.Guid.Data1,
                               wrapper.Guid.Data2,
                               wrapper.Guid.Data3,
                               wrapper.Guid.Data4,
                               wrapper.Guid.Data5,
                               wrapper.Guid.Data6);

    if (!string.IsNullOrEmpty(humanReadableName))
      return humanReadableName;

    return tokens;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void ISerializationCallbackReceiver.OnAfterDeserialize()
  {
    mWwiseObjectIDWrapper = FromString(WwiseGuid);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void ISerializationCallbackReceiver.OnBeforeSerialize()
  {
    WwiseGuid = ToString(mWwiseObjectIDWrapper, string.Empty);
  }
}
}
