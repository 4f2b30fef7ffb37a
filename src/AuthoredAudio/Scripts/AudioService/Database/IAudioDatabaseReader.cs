namespace Carbon.Audio.Unity
{
    public interface IAudioDatabaseReader<T>
    {
        void LoadIfNotLoaded(string filename);

        T Find(WwiseShortID id);

        bool TryFind(WwiseShortID id, out T value);

        /// <summary>
        /// The entry for the id whose tags agree with the query on every key both have.
        /// </summary>
        bool TryFind(WwiseShortID id, AudioTagCollection query, out T value);
    }
}
