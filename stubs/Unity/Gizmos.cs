// Stand-in for Unity's UnityEngine.Gizmos: records what it is asked to draw (no Unity assembly can be had here).
using StandIns;

namespace UnityEngine;

public static class Gizmos
{
    public static Color color { get; set; } = Color.white;

    public static void DrawWireSphere(Vector3 center, float radius) => UnityHost.GizmoCalls.Add(new GizmoCall("WireSphere", color, center, center, radius));
    public static void DrawLine(Vector3 from, Vector3 to) => UnityHost.GizmoCalls.Add(new GizmoCall("Line", color, from, to, 0f));
}
