/*
 * Loads key values from a named file and exposes the result.
 */
namespace Carbon.Audio.Unity
{
    public interface IAudioDatabaseKeyValuesReader
    {
        AudioDatabaseKeyValues KeyValues { get; }

        void LoadIfNotLoaded(string filename);
    }
}
