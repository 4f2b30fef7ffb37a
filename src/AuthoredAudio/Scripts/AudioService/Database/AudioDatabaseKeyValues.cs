namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The project's key values: the tags every event query starts from, and the keys with a meaning of their own.
    /// </summary>
    public class AudioDatabaseKeyValues
    {
        public WwiseShortID OverrideLimitTagKey { get; set; }

        public WwiseShortID AudioEventCategoryIDKey { get; set; }

        public AudioTagCollection Data { get; set; } = new AudioTagCollection();

        public AudioDatabaseKeyValues Database => this;

        public void LoadFromReader(string filename, IAudioDatabaseKeyValuesReader reader)
        {
            reader.LoadIfNotLoaded(filename);
            OverrideLimitTagKey = reader.KeyValues.OverrideLimitTagKey;
            AudioEventCategoryIDKey = reader.KeyValues.AudioEventCategoryIDKey;
            Data = reader.KeyValues.Data;
        }
    }
}
