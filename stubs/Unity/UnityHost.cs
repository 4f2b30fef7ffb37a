// Stand-in for Unity's player loop: the host that drives the Unity stand-ins (not Unity API).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIns;

public readonly struct GizmoCall
{
    public GizmoCall(string shape, Color color, Vector3 from, Vector3 to, float radius) => (Shape, Color, From, To, Radius) = (shape, color, from, to, radius);

    public string Shape { get; }    // "WireSphere" or "Line"
    public Color Color { get; }
    public Vector3 From { get; }    // the centre for spheres
    public Vector3 To { get; }
    public float Radius { get; }
}

public static class UnityHost
{
    public static readonly List<GizmoCall> GizmoCalls = new List<GizmoCall>();

    private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
    private static readonly List<Object> sPendingDestroys = new List<Object>();

    // One frame of Unity's player loop: Start, Update, LateUpdate, then the deferred Destroy calls.
    public static void RunFrame(float deltaTime = 1f / 60f)
    {
        Time.Advance(deltaTime);
        sBehaviours.RemoveAll(b => b.IsDestroyed);
        MonoBehaviour[] snapshot = sBehaviours.ToArray();
        Send(snapshot, "Start");
        Send(snapshot, "Update");
        Send(snapshot, "LateUpdate");
        while (sPendingDestroys.Count > 0)
        {
            Object[] pending = sPendingDestroys.ToArray();
            sPendingDestroys.Clear();
            System.Array.ForEach(pending, Object.DestroyImmediate);
        }
    }

    public static void Reset()
    {
        SceneManager.AllRoots().ForEach(Object.DestroyImmediate);
        SceneManager.Reset();
        sBehaviours.Clear();
        sPendingDestroys.Clear();
        Time.frameCount = 0;
        Time.time = 0f;
        Time.deltaTime = 0f;
        GizmoCalls.Clear();
        Gizmos.color = Color.white;
    }

    internal static void Register(MonoBehaviour behaviour) => sBehaviours.Add(behaviour);

    internal static void QueueDestroy(Object obj)
    {
        if (!sPendingDestroys.Contains(obj))
        {
            sPendingDestroys.Add(obj);
        }
    }

    // Start goes to live, enabled scripts not yet started; Update and LateUpdate to those already started.
    private static void Send(MonoBehaviour[] behaviours, string message)
    {
        foreach (MonoBehaviour behaviour in behaviours)
        {
            if (!behaviour.IsDestroyed && behaviour.isActiveAndEnabled && behaviour.Started != (message == "Start"))
            {
                behaviour.Started = true;
                behaviour.SendUnityMessage(message);
            }
        }
    }
}
