using System.Collections.Generic;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The last values set on an audio object, by parameter (switch group or RTPC).
    /// </summary>
    public class AudioObjectCachedParameterCollection<T>
    {
        private readonly Dictionary<WwiseShortID, T> mValues = new Dictionary<WwiseShortID, T>();

        public int Count => mValues.Count;

        public void Set(WwiseShortID parameterID, T value) => mValues[parameterID] = value;

        public bool TryGet(WwiseShortID parameterID, out T value) => mValues.TryGetValue(parameterID, out value);

        public void Clear() => mValues.Clear();
    }
}
