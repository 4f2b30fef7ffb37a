// Stand-in for Unity's UnityEngine.Random (no Unity assembly can be had here).
namespace UnityEngine;

public static class Random
{
    private static System.Random sRandom = new System.Random();

    public static void InitState(int seed) => sRandom = new System.Random(seed);
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? sRandom.Next(minInclusive, maxExclusive) : minInclusive;
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)sRandom.NextDouble() * (maxInclusive - minInclusive);
}
