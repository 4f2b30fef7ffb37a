// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour (no Unity assembly can be had here).
namespace UnityEngine;

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    private bool mEnabled = true;

    public bool enabled
    {
        get => mEnabled;
        set
        {
            if (value != mEnabled)
            {
                mEnabled = value;
                if (this is MonoBehaviour mb && !IsDestroyed && gameObject.activeInHierarchy)
                {
                    mb.SendUnityMessage(value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public bool isActiveAndEnabled => mEnabled && gameObject.activeInHierarchy;
}
