/*
 * Holds a ConfigBoolVar built with "Audio_Logging" and true, and forwards warnings to Unity's
 * Debug.LogWarning.
 */
using Carbon.Core;

namespace Carbon.Audio.Unity
{
    public static class AudioLog
    {
        public static readonly ConfigBoolVar LoggingEnabled = new ConfigBoolVar("Audio_Logging", true);

        public static void Warning(string message) => UnityEngine.Debug.LogWarning(message);
    }
}
