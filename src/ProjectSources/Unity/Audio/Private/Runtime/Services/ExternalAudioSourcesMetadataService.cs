using Carbon.Core.Collections;
using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The key values of the external sources attached to audio objects; an object's entry replaces the project's
    /// key values when its event properties are looked up.
    /// </summary>
    public class ExternalAudioSourcesMetadataService
    {
        public struct AudioObjectKey
        {
            public GameObject ID;
        }

        public class Metadata
        {
            public AudioObjectKey AudioObjectKey;
            public AudioTagCollection KeyValues = new AudioTagCollection();
        }

        public readonly Collection<Metadata> AudioObjects = new Collection<Metadata>();
    }
}
