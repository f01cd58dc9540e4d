// Stand-in for the Unity engine (UnityEngine): message dispatch by name and the object lifecycle.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // A method by name (any access, inherited too) taking argCount parameters.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(Any | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return cache[key] = m;
        }

        static bool Live(Component c) =>
            c != null && c.gameObject != null && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        // Calls the message when the component is live: an enabled Behaviour (or other component) on an active object.
        internal static bool Invoke(Component target, string method, params object[] args) => Live(target) && Call(target, method, args, false);

        // Calls the method whatever the component's state; with one argument, a method without parameters also answers.
        internal static bool Call(Component c, string method, object[] args, bool dropArg, Action<object> result = null)
        {
            args ??= Array.Empty<object>();
            var m = Find(c.GetType(), method, args.Length);
            if (m == null && dropArg && args.Length == 1)
            {
                m = Find(c.GetType(), method, 0);
                args = Array.Empty<object>();
            }
            if (m == null) return false;
            try
            {
                var r = m.Invoke(c, args);
                result?.Invoke(r);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }
    }

    internal static class Lifecycle
    {
        internal static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Component> pendingStart = new List<Component>();

        // Awake once, then OnEnable, for a component whose object is active.
        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Call(c, "Awake", null, false);
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.enableCalled) return;
            b.enableCalled = true;
            if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
            Messages.Call(b, "OnEnable", null, false);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Messages.Call(b, "OnDisable", null, false);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeInHierarchy) Activate(ch.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    if (b is MonoBehaviour mb) Scheduler.Stop(co => co.owner == mb);
                    Disable(b);
                }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.active) Deactivate(ch.gameObject);
        }

        // Start for behaviours that became live since the last frame; an IEnumerator Start runs as a coroutine.
        internal static void RunStarts()
        {
            foreach (var c in pendingStart.ToArray())
            {
                if (c.destroyed || c.started) { pendingStart.Remove(c); continue; }
                if (!((Behaviour)c).isActiveAndEnabled) continue;
                pendingStart.Remove(c);
                c.started = true;
                Messages.Call(c, "Start", null, false, r =>
                {
                    if (r is IEnumerator e && c is MonoBehaviour mb) Scheduler.Start(mb, e, "Start");
                });
            }
        }

        internal static void Broadcast(string message)
        {
            foreach (var go in GameObject.scene.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c.started && !c.destroyed) Messages.Invoke(c, message);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyTree(go, true);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is Behaviour b && c.gameObject.activeInHierarchy) Disable(b);
                c.gameObject.components.Remove(c);
                End(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go, bool root)
        {
            if (root && go.activeInHierarchy) Deactivate(go);
            foreach (var ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject, false);
            foreach (var c in go.components.ToArray()) End(c);
            if (root) go.transform._parent?.children.Remove(go.transform);
            go.destroyed = true;
            GameObject.scene.Remove(go);
        }

        static void End(Component c)
        {
            if (c.awoken) Messages.Call(c, "OnDestroy", null, false);
            if (c is MonoBehaviour mb)
            {
                Scheduler.Stop(co => co.owner == mb);
                Scheduler.invokes.RemoveAll(t => t.owner == mb);
            }
            c.destroyed = true;
            pendingStart.Remove(c);
        }

        /// <summary>
        /// EngineHost.Step calls this once per frame, after rendering and OnGUI, so a queued
        /// destroy takes effect only at that point, while in Unity a delayed Destroy takes effect
        /// after the current Update loop and before rendering.
        /// </summary>
        internal static void ProcessDestroyQueue()
        {
            var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.due <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }
    }
}
