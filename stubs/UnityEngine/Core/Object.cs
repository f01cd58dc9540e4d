// Stand-in for the Unity engine (UnityEngine): Object (names, ids, destruction, Instantiate, Find).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        // Copy of a non-scene object (materials, textures...); other stand-in files override it.
        internal virtual Object CloneObject()
        {
            var c = (Object)MemberwiseClone();
            c.id = ++nextId;
            return c;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Dead(obj)) Lifecycle.destroyQueue.Add((obj, Time.time + t));
        }
        public static void DestroyObject(Object obj) => Destroy(obj, 0f);
        /// <summary>
        /// Assets are destroyed here like any other object; Unity refuses to destroy an asset
        /// through DestroyImmediate unless allowDestroyingAssets is passed, and logs an error
        /// instead.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Lifecycle.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object that has a parent, this stub marks its root to survive loading; Unity
            // only warns that DontDestroyOnLoad works for root GameObjects and does not keep the
            // object.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original);

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in GameObject.scene.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    // Instantiate: copies a hierarchy and the serialized field values of its components.
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var o = original.CloneObject();
                o.name = original.name + " (Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(srcGo, null, map);
            copy.name = srcGo.name + " (Clone)";
            copy.transform.lp = srcGo.transform.position;
            copy.transform.lr = srcGo.transform.rotation;
            foreach (var kv in map)
                if (kv.Key is Component sc && !(sc is Transform))
                    CopyFields(sc, kv.Value, map);
            foreach (var kv in map)
                if (kv.Key is GameObject sg) ((GameObject)kv.Value).active = sg.active;
            if (copy.activeInHierarchy) Lifecycle.Activate(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.active = false;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            if (src.transform is RectTransform) go.UseRectTransform();
            go.transform.CopyLocal(src.transform);
            if (parent != null) go.transform.SetParent(parent, false);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
                map[c] = go.AddComponentRaw(c.GetType());
            foreach (var child in src.transform.children.ToArray())
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsNotSerialized) continue;
                    if (!own && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.Assembly == engine || (t.IsSerializable && !t.Assembly.FullName.StartsWith("System"));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case string: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth));
                return nl;
            }
            if (t.IsValueType || depth > 8 || !Serializable(t)) return v;
            var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
