using UnityEngine;

// Base of the tests that run scripts on the engine stand-in: a cleared scene and fresh data paths for each test.
public abstract class SceneTest : IDisposable
{
    protected readonly string dataDir = Directory.CreateTempSubdirectory("client-test").FullName;

    protected SceneTest()
    {
        EngineHost.Reset();
        EngineHost.SetPaths(dataDir + "/persistent", dataDir + "/StreamingAssets");
    }

    // The game's start: UMain on the main camera registers the shader loader, as Driver.GameStart does.
    protected static Camera StartGame()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        var cam = go.AddComponent<Camera>();
        go.AddComponent<UMain>();
        return cam;
    }

    // An inactive object whose components get their fields before Awake, as a scene or prefab gives them.
    protected static GameObject Inactive(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    protected static void Frames(int count, float deltaTime = 1f / 30f)
    {
        for (int i = 0; i < count; i++) EngineHost.Step(deltaTime);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
