/*
 * A static app-focus flag that is true until something sets it.
 */
namespace Carbon.Platform.Unity.Shared
{
    public static class AndroidAudioRoutePoller
    {
        public static bool IsAppInFocus { get; set; } = true;
    }
}
