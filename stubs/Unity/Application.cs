// Stand-in for Unity's UnityEngine.Application (no Unity assembly can be had here).
using System;

namespace UnityEngine;

public static class Application
{
    public delegate void LowMemoryCallback();
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static event LowMemoryCallback lowMemory;
    public static event LogCallback logMessageReceived;

    /// <summary>
    /// Always false in this stub, unlike Unity, which gives true in the Editor.
    /// </summary>
    public static bool isEditor => false;
    public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

    internal static void RaiseLogMessage(string condition, LogType type) => logMessageReceived?.Invoke(condition, "", type);
    internal static void RaiseLowMemory() => lowMemory?.Invoke();
}
