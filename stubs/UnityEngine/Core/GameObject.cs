// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, scene lookup).
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live scene object (not assets), in creation order.
        internal static readonly List<GameObject> scene = new List<GameObject>();
        [ThreadStatic] internal static GameObject pendingOwner;

        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset, keepOnLoad;
        string _tag = "Untagged";

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        GameObject(string name, bool isAsset)
        {
            this.name = name;
            asset = isAsset;
            AddComponentRaw(typeof(Transform));
            if (!asset) scene.Add(this);
        }

        // A GameObject that is an asset: not in the scene, no messages, until Instantiate.
        internal static GameObject CreateAsset(string name) => new GameObject(name, true);

        public Transform transform => components.Count > 0 ? (Transform)components[0] : null;
        /// <summary>
        /// Any string is accepted as a tag here and null becomes "Untagged"; Unity rejects a tag
        /// that is not defined in the project.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !asset && !destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                if (value) Lifecycle.Activate(this);
                else Lifecycle.Deactivate(this);
            }
        }

        internal Component AddComponentRaw(Type t)
        {
            pendingOwner = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { pendingOwner = null; }
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // Replaces the plain Transform by a RectTransform, as Unity does for UI objects.
        internal RectTransform UseRectTransform()
        {
            if (transform is RectTransform r) return r;
            var old = transform;
            pendingOwner = this;
            var rt = new RectTransform();
            pendingOwner = null;
            rt.gameObject = this;
            rt.CopyLocal(old);
            rt._parent = old._parent;
            if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
            foreach (var ch in old.children) { ch._parent = rt; rt.children.Add(ch); }
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        /// <summary>
        /// On a destroyed object this stub returns null, while Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(componentType))
                return componentType == typeof(RectTransform) ? UseRectTransform() : transform;
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.Name + " to " + name);
                return null;
            }
            for (var t = componentType; t != null; t = t.BaseType)
                if (t.IsDefined(typeof(DisallowMultipleComponent), false) && GetComponent(t) != null)
                {
                    Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                    return null;
                }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in req.types)
                    if (GetComponent(rt) == null) AddComponent(rt);
            var c = AddComponentRaw(componentType);
            if (activeInHierarchy) Lifecycle.Wake(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list);
            return list.ToArray();
        }
        void Collect(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy && !(asset && active)) return;
            list.AddRange(components.Where(type.IsInstanceOfType));
            foreach (var ch in transform.children) ch.gameObject.Collect(type, includeInactive, list);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            if (activeInHierarchy)
                foreach (var c in components.ToArray())
                    if (!c.destroyed && Messages.Call(c, methodName, value == null ? Array.Empty<object>() : new[] { value }, true)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            foreach (var go in scene)
            {
                if (!go.activeInHierarchy || go.name != parts[0]) continue;
                if (parts.Length == 1 && !name.StartsWith("/")) return go;
                if (go.transform._parent != null) continue;
                var t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(g => g.activeInHierarchy && g._tag == tag).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
