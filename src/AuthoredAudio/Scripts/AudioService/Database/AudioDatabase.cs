namespace Carbon.Audio.Unity
{
    /// <summary>
    /// A database of entries by short ID, filled by the reader it was loaded from.
    /// </summary>
    public class AudioDatabase<T>
    {
        private IAudioDatabaseReader<T> mReader;

        public AudioDatabase<T> Database => this;

        public void LoadFromReader(string filename, IAudioDatabaseReader<T> reader)
        {
            reader.LoadIfNotLoaded(filename);
            mReader = reader;
        }

        public bool TryFind(WwiseShortID id, out T value)
        {
            value = default;
            return mReader != null && mReader.TryFind(id, out value);
        }

        public bool TryGet(WwiseShortID id, out T value) => TryFind(id, out value);
    }
}
