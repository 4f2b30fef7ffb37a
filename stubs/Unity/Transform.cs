// Stand-in for Unity's UnityEngine.Transform (no Unity assembly can be had here).
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Transform : Component
{
    private readonly List<Transform> mChildren = new List<Transform>();
    private Transform mParent;

    internal Transform()
    {
    }

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;

    // World values come from the parent chain; setting them solves back for the local ones.
    public Vector3 position
    {
        // Scale plays no part here, whereas Unity's world position also applies each parent's
        // scale.
        get => mParent is null ? localPosition : mParent.position + mParent.rotation * localPosition;
        set => localPosition = mParent is null ? value : Quaternion.Inverse(mParent.rotation) * (value - mParent.position);
    }

    public Quaternion rotation
    {
        get => mParent is null ? localRotation : mParent.rotation * localRotation;
        set => localRotation = mParent is null ? value : Quaternion.Inverse(mParent.rotation) * value;
    }

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 right => rotation * Vector3.right;
    public int childCount => mChildren.Count;
    public Vector3 TransformPoint(Vector3 position) => this.position + rotation * position;   // no scale here
    public Transform GetChild(int index) => mChildren[index];

    public Transform parent
    {
        get => mParent;
        set => SetParent(value, true);
    }

    public void SetParent(Transform parent) => SetParent(parent, true);

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        for (Transform t = parent; t is not null; t = t.mParent)
        {
            if (ReferenceEquals(t, this))
            {
                Debug.LogError($"Cannot parent '{name}' under itself or one of its children.");
                return;
            }
        }
        if (ReferenceEquals(parent, mParent))
        {
            return;
        }
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        bool wasActive = gameObject.activeInHierarchy;
        Scene oldScene = gameObject.scene;
        gameObject.LeaveScene();    // no-op unless it was a root
        mParent?.mChildren.Remove(this);
        mParent = parent;
        parent?.mChildren.Add(this);
        gameObject.JoinScene(parent is null ? oldScene : default);   // a child takes its scene from its parent
        if (worldPositionStays)
        {
            SetPositionAndRotation(worldPosition, worldRotation);
        }
        // No OnTransformParentChanged or OnTransformChildrenChanged message is sent here, whereas
        // Unity sends them after a reparent.
        if (wasActive != gameObject.activeInHierarchy)
        {
            gameObject.ActiveInHierarchyChanged(!wasActive);
        }
    }

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        this.position = position;
        this.rotation = rotation;
    }

    internal void RemoveChild(Transform child) => mChildren.Remove(child);
}
