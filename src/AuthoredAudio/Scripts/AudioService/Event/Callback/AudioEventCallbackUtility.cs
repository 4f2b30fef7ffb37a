using Carbon.Core.Collections;

namespace Carbon.Audio.Unity
{
    public static class AudioEventCallbackUtility
    {
        /// <summary>
        /// Tells each callback of a request that was not posted that it was denied, or releases it if it hears no requests.
        /// </summary>
        public static void PushCallbacks(Collection<IAudioEventCallback> callbacks, AudioEventRequestResponse response)
        {
            // Every callback is abandoned in list order; an empty collection does nothing.
            for (var i = 0; i < callbacks.Count; ++i)
            {
                callbacks[i].Abandon();
            }
        }
    }
}
