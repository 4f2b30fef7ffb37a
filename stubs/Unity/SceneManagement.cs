// Stand-in for Unity's UnityEngine.SceneManagement.Scene and SceneManager (no Unity assembly can be had here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal Scene(int handle, string name)
    {
        this.handle = handle;
        this.name = name;
    }

    public string name { get; }
    public int handle { get; }
    /// <summary>
    /// Only a nonzero handle is checked, so a scene dropped by Reset still reports valid, whereas
    /// Unity gives false once a scene is unloaded.
    /// </summary>
    public bool IsValid() => handle != 0;
    /// <summary>
    /// An unknown scene gives an empty array here, whereas Unity throws for a scene that is not
    /// loaded.
    /// </summary>
    public GameObject[] GetRootGameObjects() => SceneManager.GetRoots(this)?.ToArray() ?? Array.Empty<GameObject>();

    public static bool operator ==(Scene lhs, Scene rhs) => lhs.handle == rhs.handle;
    public static bool operator !=(Scene lhs, Scene rhs) => lhs.handle != rhs.handle;
    public override bool Equals(object other) => other is Scene s && s.handle == handle;
    public override int GetHashCode() => handle;
}

public static class SceneManager
{
    private static readonly Dictionary<Scene, List<GameObject>> sScenes = new Dictionary<Scene, List<GameObject>>();
    private static int sNextHandle = 1;
    private static Scene sActiveScene;

    public static Scene CreateScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName) || GetSceneByName(sceneName).IsValid())
        {
            throw new ArgumentException($"A scene named '{sceneName}' cannot be created (empty name or already loaded).");
        }
        Scene scene = new Scene(sNextHandle++, sceneName);
        sScenes.Add(scene, new List<GameObject>());
        return scene;
    }

    public static Scene GetSceneByName(string name) => sScenes.Keys.FirstOrDefault(scene => scene.name == name);

    public static Scene GetActiveScene()
    {
        if (!sScenes.ContainsKey(sActiveScene))
        {
            sActiveScene = GetSceneByName("Main").IsValid() ? GetSceneByName("Main") : CreateScene("Main");
        }
        return sActiveScene;
    }

    public static void MoveGameObjectToScene(GameObject go, Scene scene)
    {
        if (go == null || !sScenes.ContainsKey(scene) || go.transform.parent is not null)
        {
            throw new ArgumentException("MoveGameObjectToScene needs a live root GameObject and a valid, loaded scene.");
        }
        go.LeaveScene();
        go.JoinScene(scene);
    }

    internal static List<GameObject> GetRoots(Scene scene) => sScenes.TryGetValue(scene, out List<GameObject> roots) ? roots : null;

    internal static List<GameObject> AllRoots() => sScenes.Values.SelectMany(roots => roots).ToList();

    internal static void Reset()
    {
        sScenes.Clear();
        sActiveScene = default;
    }
}
