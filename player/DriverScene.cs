// The host's part: builds the driver scene as Unity would load it and runs its frames on the engine stand-in.
using UnityEngine;

public static class DriverScene
{
    // A UI camera, a UI root and the object "driver" holding Driver, its fields set before it is activated.
    public static Driver Load(bool isLoadDll, bool isCheckUpdate)
    {
        var uiCamera = new GameObject("DriverUICamera").AddComponent<Camera>();
        var uiRoot = new GameObject("DriverUIRoot").AddComponent<RectTransform>();
        var go = new GameObject("driver");
        go.SetActive(false);
        var driver = go.AddComponent<Driver>();
        driver.driverUICamera = uiCamera;
        driver.driverUIParent = uiRoot;
        driver.isLoadDll = isLoadDll;
        driver.isCheckUpdate = isCheckUpdate;
        go.SetActive(true);
        return driver;
    }

    // The game has started when the driver object is gone and UMain runs on the main camera.
    public static bool GameStarted()
    {
        var cam = Camera.main;
        return GameObject.Find("driver") == null && cam != null
            && cam.GetComponents<MonoBehaviour>().Any(c => c.GetType().Name == "UMain");
    }

    // Runs frames until the game has started, Quit is called or the time limit passes.
    public static bool Run(float timeoutSeconds)
    {
        return EngineHost.RunUntil(GameStarted, timeoutSeconds);
    }
}
