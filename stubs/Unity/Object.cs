// Stand-in for Unity's UnityEngine.Object (no Unity assembly can be had here).
using System;
using StandIns;

namespace UnityEngine;

public class Object
{
    private static int sNextInstanceID = 1;
    private readonly int mInstanceID = sNextInstanceID++;
    private string mName;

    internal bool IsDestroyed { get; private set; }
    internal bool IsDestroying { get; private set; }

    public string name
    {
        get => this is Component c ? c.gameObject.name : mName;
        set
        {
            if (this is Component c)
            {
                c.gameObject.name = value;
            }
            else
            {
                mName = value;
            }
        }
    }

    public int GetInstanceID() => mInstanceID;

    // Deferred as in Unity: carried out at the end of the current (or next) UnityHost.RunFrame.
    public static void Destroy(Object obj)
    {
        if (obj != null)
        {
            UnityHost.QueueDestroy(obj);
        }
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj is null || obj.IsDestroyed || obj.IsDestroying)
        {
            return;
        }
        if (obj is Transform)
        {
            Debug.LogError($"Can't destroy Transform component of '{obj.name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            return;
        }
        obj.IsDestroying = true;
        if (obj is GameObject go)
        {
            go.DestroyNow();
        }
        else if (obj is Component c)
        {
            c.gameObject.RemoveComponent(c);
        }
        obj.MarkDestroyed();
    }

    public static T Instantiate<T>(T original) where T : Object
    {
        if (original is null)
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        GameObject source = original as GameObject ?? throw new NotSupportedException("The stand-in only instantiates GameObjects.");
        GameObject clone = new GameObject(source.name + "(Clone)");
        clone.SetActive(source.activeSelf);     // before any script is added, so no message is sent
        clone.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
        foreach (Component component in source.Components)
        {
            if (component is not Transform)
            {
                // Each clone component is a fresh instance from AddComponent, so field values and
                // children are not copied, whereas Unity's Instantiate copies serialised fields
                // and the whole child hierarchy and also clones components and assets.
                clone.AddComponent(component.GetType());
            }
        }
        return (T)(Object)clone;
    }

    internal void MarkDestroyed() => (IsDestroyed, IsDestroying) = (true, false);

    // Unity's fake-null: a destroyed object equals null.
    public static bool operator ==(Object a, Object b)
    {
        return a is null || b is null ? (a is null || a.IsDestroyed) && (b is null || b.IsDestroyed) : a.mInstanceID == b.mInstanceID;
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object exists) => exists != null;
    public override bool Equals(object other) => (other is null || other is Object) && this == (Object)other;
    public override int GetHashCode() => mInstanceID;
    public override string ToString() => $"{name} ({GetType().FullName})";
}
