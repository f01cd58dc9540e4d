// The stand-in's own host control (not a Unity type): paths, screen, frame stepping, the click queue, reset.
using System.Diagnostics;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void SetPaths(string persistentDataPath, string streamingAssetsPath)
        {
            Application.persistentDataPath = persistentDataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
        }

        public static string Version { get => Application.version; set => Application.version = value; }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static bool QuitRequested => Application.quitRequested;
        public static void QueueClick(string buttonLabel) => GUI.clicks.Add(buttonLabel);

        // One frame, in the engine's order.
        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            Application.ProcessLoads();
            Lifecycle.RunStarts();
            Lifecycle.Broadcast("Update");
            Scheduler.Resume();
            Lifecycle.Broadcast("LateUpdate");
            RenderLoop.RenderFrame();
            Lifecycle.Broadcast("OnGUI");
            Lifecycle.ProcessDestroyQueue();
            GUI.clicks.Clear();
        }

        // Runs frames until the condition holds, Quit is called or the wall-clock timeout passes.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float deltaTime = 1f / 30f)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (Application.quitRequested || clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Step(deltaTime);
                Thread.Sleep(1);
            }
            return true;
        }

        // Clears the whole scene (DontDestroyOnLoad objects too), time, queues and the log callback.
        public static void Reset()
        {
            foreach (var go in GameObject.scene.Where(g => g.transform._parent == null).ToList())
                Object.DestroyImmediate(go);
            foreach (var go in GameObject.scene.ToList())
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            GameObject.scene.Clear();
            LightmapSettings.lightProbes = null;
            Lifecycle.destroyQueue.Clear();
            Lifecycle.pendingStart.Clear();
            Scheduler.Clear();
            GUI.clicks.Clear();
            Application.Reset();
            Time.Reset();
            RenderLoop.Reset();
        }
    }
}
