// Stand-in for Unity's UnityEngine.Time: advanced only by StandIns.UnityHost.RunFrame (no Unity assembly can be had here).
namespace UnityEngine;

public static class Time
{
    private static double sTime;

    public static int frameCount { get; internal set; }
    public static float deltaTime { get; internal set; }

    // Summed in double as Unity does, so 60 frames of 1/60 s make exactly 1 s.
    public static float time
    {
        get => (float)sTime;
        internal set => sTime = value;
    }

    internal static void Advance(float deltaTime)
    {
        frameCount += 1;
        Time.deltaTime = deltaTime;
        sTime += deltaTime;
    }
}
