// Stand-in for Unity's UnityEngine.Debug and UnityEngine.LogType (no Unity assembly can be had here).
using System;

namespace UnityEngine;

public enum LogType
{
    Error, Assert, Warning, Log, Exception
}

public static class Debug
{
    public static void Log(object message) => Write(LogType.Log, message);
    public static void LogWarning(object message) => Write(LogType.Warning, message);
    public static void LogError(object message) => Write(LogType.Error, message);
    public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
    public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
    public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

    // As Unity: a failed assertion is logged, not thrown.
    public static void Assert(bool condition) => Assert(condition, null);

    public static void Assert(bool condition, object message)
    {
        if (!condition)
        {
            Write(LogType.Assert, message == null ? "Assertion failed" : "Assertion failed: " + message);
        }
    }

    private static void Write(LogType type, object message)
    {
        string text = message?.ToString() ?? "Null";
        // Prints to standard output with the type in brackets, where Unity writes to its Console
        // and log file instead.
        Console.Out.WriteLine($"[{type}] {text}");
        Application.RaiseLogMessage(text, type);
    }
}
