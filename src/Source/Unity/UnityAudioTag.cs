/*
 * Lets Unity serialize an AudioTag by storing it in a string field. Before serialization the tag
 * is written to that string with an empty human-readable name. After deserialization the string is
 * parsed back into the tag that Tag exposes.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
namespace Carbon.Audio.Unity {
[Serializable]
public struct UnityAudioTag : ISerializationCallbackReceiver
{
  /// <summary>
  /// Sentinel whose tag is AudioTag.InvalidTag.
  /// </summary>
  public static readonly UnityAudioTag None = new UnityAudioTag { Tag = global::Carbon.Audio.AudioTag.InvalidTag };

  [SerializeField]
  private string AudioTag;

  private const char kSeparator = ':';

  private AudioTag mAudioTag;

  public AudioTag Tag {
  [MethodImpl(MethodImplOptions.NoInlining)]
  get {
    return mAudioTag;
  }
  [MethodImpl(MethodImplOptions.NoInlining)]
  set {
    mAudioTag = value;
  }
}

  /// <summary>
  /// Converts through WwiseObjectIDWrapper, so the tag is only as valid as the stored string
  /// parses.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public static AudioTag FromString(string stringRepresentation)
  {
    return WwiseObjectIDWrapper.FromString(stringRepresentation).AsAudioTag();
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public static string ToString(AudioTag tag,
                                string humanReadableName)
  {
    return WwiseObjectIDWrapper.ToString(tag.RawValue.AsWwiseObjectIDWrapper(),
                                         humanReadableName);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void ISerializationCallbackReceiver.OnAfterDeserialize()
  {
    mAudioTag = FromString(AudioTag);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void ISerializationCallbackReceiver.OnBeforeSerialize()
  {
    AudioTag = ToString(mAudioTag, string.Empty);
  }
}
}
