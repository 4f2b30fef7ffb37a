/*
 * Reads AudioDatabaseKeyValues through AudioJson and reads again only when given a different
 * filename from the last one read.
 */
namespace Carbon.Audio.Unity
{
    public class AudioDatabaseKeyValuesReader : IAudioDatabaseKeyValuesReader
    {
        private string mLoadedFilename;

        public AudioDatabaseKeyValues KeyValues { get; private set; } = new AudioDatabaseKeyValues();

        public void LoadIfNotLoaded(string filename)
        {
            if (filename != mLoadedFilename)
            {
                KeyValues = AudioJson.Read<AudioDatabaseKeyValues>(filename);
                // Set only after the read returns, so a read that throws leaves the old values and
                // filename in place.
                mLoadedFilename = filename;
            }
        }
    }
}
