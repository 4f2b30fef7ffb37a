// Stand-in for the Wwise Unity integration's AkCallbackManager and callback info classes (no Wwise assembly can be had here).
public class AkCallbackInfo
{
    public ulong gameObjID;
}

public class AkEventCallbackInfo : AkCallbackInfo
{
    public uint playingID;
    public uint eventID;
}

public class AkDurationCallbackInfo : AkEventCallbackInfo
{
    public float fDuration;             // milliseconds
    public float fEstimatedDuration;    // milliseconds
}

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, AkCallbackInfo in_info);
    public delegate void MonitoringCallback(AkMonitorErrorCode in_errorCode, AkMonitorErrorLevel in_errorLevel, uint in_playingID, ulong in_gameObjID, string in_msg);

    private static AkMonitorErrorLevel sMonitorLevel;
    private static MonitoringCallback sMonitorCallback;

    public static void SetMonitoringCallback(AkMonitorErrorLevel in_Level, MonitoringCallback in_CB) => (sMonitorLevel, sMonitorCallback) = (in_Level, in_CB);

    // The engine stand-in reports through here; delivered when the level is registered.
    internal static void Monitor(AkMonitorErrorCode code, AkMonitorErrorLevel level, uint playingID, ulong gameObjID, string message)
    {
        if ((sMonitorLevel & level) != 0)
        {
            // Invoked at once on the caller's thread; the Wwise integration queues monitoring
            // messages until AkCallbackManager.PostCallbacks.
            sMonitorCallback?.Invoke(code, level, playingID, gameObjID, message);
        }
    }
}
