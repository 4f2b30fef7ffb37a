// Stand-in for Unity's UnityEngine.GameObject (no Unity assembly can be had here).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public sealed class GameObject : Object
{
    private readonly List<Component> mComponents = new List<Component>();
    private bool mActiveSelf = true;
    private Scene mScene;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        mComponents.Add(transform);
        JoinScene(SceneManager.GetActiveScene());
    }

    public Transform transform { get; }
    public GameObject gameObject => this;
    public bool activeSelf => mActiveSelf;
    public bool activeInHierarchy => mActiveSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
    public Scene scene => transform.parent is null ? mScene : transform.parent.gameObject.scene;
    internal IReadOnlyList<Component> Components => mComponents;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (type == null || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
        {
            throw new ArgumentException($"AddComponent: cannot add '{type}'.");
        }
        Component component = (Component)Activator.CreateInstance(type, true);
        component.gameObject = this;
        mComponents.Add(component);
        if (component is MonoBehaviour mb)
        {
            UnityHost.Register(mb);
            // Awake runs here at once even on an inactive GameObject, whereas Unity holds Awake
            // and OnEnable back until the object first becomes active in the hierarchy.
            mb.SendUnityMessage("Awake");
            if (!mb.IsDestroyed && mb.enabled && activeInHierarchy)
            {
                mb.SendUnityMessage("OnEnable");
            }
        }
        return component;
    }

    public T GetComponent<T>() => mComponents.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        bool wasActive = activeInHierarchy;
        mActiveSelf = value;
        if (wasActive != activeInHierarchy)
        {
            ActiveInHierarchyChanged(!wasActive);
        }
    }

    // Sends OnEnable/OnDisable here and to the children whose activeInHierarchy follows this one.
    internal void ActiveInHierarchyChanged(bool active)
    {
        foreach (Component component in mComponents.ToArray())
        {
            if (component is MonoBehaviour mb && mb.enabled && !mb.IsDestroyed)
            {
                mb.SendUnityMessage(active ? "OnEnable" : "OnDisable");
            }
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child.mActiveSelf)
            {
                child.ActiveInHierarchyChanged(active);
            }
        }
    }

    internal void JoinScene(Scene scene)
    {
        mScene = scene;
        SceneManager.GetRoots(scene)?.Add(this);
    }

    internal void LeaveScene() => SceneManager.GetRoots(mScene)?.Remove(this);

    internal void RemoveComponent(Component component)
    {
        if (component is MonoBehaviour mb)
        {
            if (mb.enabled && activeInHierarchy)
            {
                mb.SendUnityMessage("OnDisable");
            }
            mb.SendUnityMessage("OnDestroy");
        }
        mComponents.Remove(component);
    }

    internal void DestroyNow()
    {
        // Every script hears OnDisable, then OnDestroy, while all components are still there (as in Unity).
        Component[] components = mComponents.ToArray();
        MonoBehaviour[] scripts = components.OfType<MonoBehaviour>().ToArray();
        if (activeInHierarchy)
        {
            Array.ForEach(scripts.Where(mb => mb.enabled).ToArray(), mb => mb.SendUnityMessage("OnDisable"));
        }
        Array.ForEach(scripts, mb => mb.SendUnityMessage("OnDestroy"));
        while (transform.childCount > 0)
        {
            Transform child = transform.GetChild(transform.childCount - 1);
            DestroyImmediate(child.gameObject);
            transform.RemoveChild(child);
        }
        LeaveScene();
        transform.parent?.RemoveChild(transform);
        Array.ForEach(components, component => component.MarkDestroyed());
        mComponents.Clear();
    }
}
