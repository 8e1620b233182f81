// Stand-in for Unity's scene loading (UnityEngine.SceneManagement).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex;
}

public static class SceneManager
{
    /// <summary>The host's scene builders, by build index.</summary>
    public static readonly Dictionary<int, Action> builders = new();
    static int active;

    public static Scene GetActiveScene() => new Scene { buildIndex = active };

    /// <summary>Destroys every object now, then builds the scene; it stands when this returns.</summary>
    public static AsyncOperation LoadSceneAsync(int buildIndex)
    {
        Engine.Install();
        foreach (GameObject go in GameObject.all.ToArray())
        {
            go.DestroyNow();
        }
        active = buildIndex;
        builders[buildIndex]();
        return new AsyncOperation();
    }
}
