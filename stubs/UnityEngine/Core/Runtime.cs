// Stand-in for the Unity engine (UnityEngine): Time, Application, Debug, Screen, SystemInfo, Profiler, Resources, Physics, Gizmos.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// The clock starts when Time is first used, not when the application starts as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            deltaTime = time = timeSinceLevelLoad = 0f;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;
        internal static bool quitRequested;
        static readonly List<(string name, AsyncOperation op, int frame)> loads = new List<(string, AsyncOperation, int)>();

        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "engine-standin", "persistent");
        public static string streamingAssetsPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "engine-standin", "StreamingAssets");
        public static string version { get; internal set; } = "1.0";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";

        public static void Quit() => quitRequested = true;
        public static void RegisterLogCallback(LogCallback handler) => logCallback = handler;

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var op = new AsyncOperation();
            loads.Add((levelName, op, Time.frameCount));
            return op;
        }

        // Loads requested scenes one frame after the request: a new, empty scene with its main camera.
        internal static void ProcessLoads()
        {
            // Unlike Unity, the named level's contents are never loaded: the new scene holds only
            // a main camera, and the operation is done one frame after the request.
            foreach (var l in loads.Where(l => l.frame < Time.frameCount).ToList())
            {
                loads.Remove(l);
                foreach (var go in GameObject.scene.Where(g => g.transform._parent == null && !g.keepOnLoad).ToList())
                    Object.DestroyImmediate(go);
                loadedLevelName = l.name;
                Time.timeSinceLevelLoad = 0f;
                var cam = new GameObject("Main Camera");
                cam.tag = "MainCamera";
                cam.transform.position = new Vector3(0f, 1f, -10f);
                cam.AddComponent<Camera>();
                l.op.isDone = true;
            }
        }

        internal static void Reset()
        {
            loads.Clear();
            logCallback = null;
            quitRequested = false;
            loadedLevelName = "";
            targetFrameRate = -1;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarningFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static void Write(object message, LogType type, string stack = null)
        {
            var text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.WriteLine(text);
            else Console.Error.WriteLine(type + ": " + text);
            var cb = Application.logCallback;
            if (cb == null) return;
            // As in the engine, a log written by the handler reaches the handler again.
            try { cb(text, stack ?? (type == LogType.Log ? "" : new StackTrace(2, false).ToString()), type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in log callback: " + e); }
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These answers are fixed at true here, whatever the hardware, while Unity reports what
        /// the device supports.
        /// </summary>
        public static bool supportsRenderTextures => true;
        public static bool supportsImageEffects => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }

    // Memory figures come from the managed heap.
    public static class Profiler
    {
        static uint Clamp(long v) => (uint)Math.Min(v, uint.MaxValue);
        public static uint usedHeapSize => Clamp(GC.GetTotalMemory(false));
        public static uint GetMonoHeapSize() => Clamp(GC.GetGCMemoryInfo().HeapSizeBytes);
        public static uint GetMonoUsedSize() => Clamp(GC.GetTotalMemory(false));
        public static uint GetTotalAllocatedMemory() => Clamp(GC.GetTotalAllocatedBytes());
        public static uint GetTotalReservedMemory() => Clamp(GC.GetGCMemoryInfo().TotalCommittedBytes);
        public static uint GetTotalUnusedReservedMemory() => Clamp(GC.GetGCMemoryInfo().TotalCommittedBytes - GC.GetTotalMemory(false));
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing in this stub; Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    // A ray hits the enabled Colliders of active objects on the layers of its mask, within its distance;
    // a Collider's shape is its object's world box (the unit cube scaled by lossyScale, at its position).
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 from = origin - c.transform.position, half = c.transform.lossyScale * 0.5f;
                float[] o = { from.x, from.y, from.z }, h = { Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z) }, dir = { d.x, d.y, d.z };
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (dir[i] == 0f) { if (o[i] < -h[i] || o[i] > h[i]) exit = float.NegativeInfinity; continue; }
                    float t1 = (-h[i] - o[i]) / dir[i], t2 = (h[i] - o[i]) / dir[i];
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                // A ray that starts inside a box does not hit it, as in Unity.
                if (enter <= exit && enter >= 0f && enter <= maxDistance) return true;
            }
            return false;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// Gizmos draw nothing in this stub, whereas Unity draws them in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
