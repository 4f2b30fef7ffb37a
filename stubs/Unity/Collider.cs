// Stand-in for Unity's UnityEngine.Collider and UnityEngine.SphereCollider (no Unity assembly can be had here).
namespace UnityEngine;

public class Collider : Component
{
}

public class SphereCollider : Collider
{
    public float radius { get; set; } = 0.5f;
}
