// Stand-in for the Unity engine (UnityEngine): AssetBundle. Plain replacement: the bundle is a zip archive.
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // Entry name -> bytes, in archive order; ".prefab" entries are GameObject hierarchies in text form.
        readonly List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static AssetBundle FromBytes(byte[] data)
        {
            if (data == null || data.Length < 4 || data[0] != 'P' || data[1] != 'K')
                return null;
            try
            {
                AssetBundle bundle = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/"))
                            continue;
                        MemoryStream content = new MemoryStream();
                        using (Stream s = entry.Open())
                            s.CopyTo(content);
                        bundle.entries.Add(new KeyValuePair<string, byte[]>(entry.FullName, content.ToArray()));
                    }
                }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        public Object mainAsset
        {
            get { return entries.Count > 0 ? LoadAsset(entries[0].Key) : null; }
        }

        /// <summary>
        /// Gives the entry names exactly as stored, in archive order, while Unity returns
        /// lowercased asset paths.
        /// </summary>
        public string[] GetAllAssetNames()
        {
            return entries.Select(e => e.Key).ToArray();
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        // Matches the entry's full name, file name, or file name without extension, ignoring case.
        public Object LoadAsset(string name, Type type)
        {
            foreach (KeyValuePair<string, byte[]> e in entries)
            {
                string file = Path.GetFileName(e.Key);
                if (!string.Equals(e.Key, name, StringComparison.OrdinalIgnoreCase) && !string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                    continue;
                Object asset;
                if (!loaded.TryGetValue(e.Key, out asset) || asset == null)
                {
                    asset = e.Key.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)
                        ? BuildPrefab(Encoding.UTF8.GetString(e.Value)) : new TextAsset(Path.GetFileNameWithoutExtension(file), e.Value);
                    loaded[e.Key] = asset;
                }
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                    if (asset != null)
                        DestroyImmediate(asset);
            }
            loaded.Clear();
            entries.Clear();
        }

        // Each line: "Root/Child" then the component type names, separated by tabs if the line has any, else spaces.
        static GameObject BuildPrefab(string source)
        {
            Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
            GameObject root = null;
            foreach (string raw in source.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                    continue;
                string[] parts = line.Split(line.Contains('\t') ? '\t' : ' ', StringSplitOptions.RemoveEmptyEntries);
                GameObject go = Node(parts[0].Trim(), objects, ref root);
                for (int i = 1; i < parts.Length; i++)
                {
                    Type type = FindComponentType(parts[i].Trim());
                    if (type == null)
                        Debug.LogWarning("AssetBundle: unknown component type " + parts[i]);
                    else if (type != typeof(Transform) && go.GetComponent(type) == null)
                        go.AddComponent(type);
                }
            }
            return root;
        }

        static GameObject Node(string path, Dictionary<string, GameObject> objects, ref GameObject root)
        {
            GameObject go;
            if (objects.TryGetValue(path, out go))
                return go;
            int slash = path.LastIndexOf('/');
            go = GameObject.CreateAsset(slash < 0 ? path : path.Substring(slash + 1));
            if (slash < 0)
                root = root ?? go;
            else
                go.transform.SetParent(Node(path.Substring(0, slash), objects, ref root).transform, false);
            objects[path] = go;
            return go;
        }

        static Type FindComponentType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
                        return t;
            }
            return null;
        }
    }
}
