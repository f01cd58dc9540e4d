// Stand-in for the Unity engine (UnityEngine): Material and Shader. Plain replacement: values are kept, nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Matrix4x4> matrices = new Dictionary<string, Matrix4x4>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        List<string> keywords = new List<string>();
        int queue = -1;
        internal Renderer owner;   // the renderer whose per-renderer copy this is

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            CopyFrom(source);
            name = source.name;
        }

        void CopyFrom(Material s)
        {
            shader = s.shader;
            queue = s.queue;
            floats = new Dictionary<string, float>(s.floats);
            vectors = new Dictionary<string, Vector4>(s.vectors);
            textures = new Dictionary<string, Texture>(s.textures);
            matrices = new Dictionary<string, Matrix4x4>(s.matrices);
            offsets = new Dictionary<string, Vector2>(s.offsets);
            scales = new Dictionary<string, Vector2>(s.scales);
            keywords = new List<string>(s.keywords);
        }

        internal override Object CloneObject()
        {
            var m = (Material)base.CloneObject();
            m.CopyFrom(this);
            m.owner = null;
            return m;
        }

        public Shader shader { get; set; }
        /// <summary>
        /// With no queue set this gives 2000 for every shader, while Unity gives the shader's own
        /// render queue when none is set on the material.
        /// </summary>
        public int renderQueue { get => queue < 0 ? 2000 : queue; set => queue = value; }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetInt(string name, int value) => floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;
        public void SetColor(string name, Color value) => vectors[name] = new Vector4(value.r, value.g, value.b, value.a);
        public Color GetColor(string name)
        {
            var v = GetVector(name);
            return new Color(v.x, v.y, v.z, v.w);
        }
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
        public void SetMatrix(string name, Matrix4x4 value) => matrices[name] = value;
        public Matrix4x4 GetMatrix(string name) => matrices.TryGetValue(name, out var v) ? v : default;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out var v) ? v : Vector2.one;

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        // No shader source to read: a property is there once set, and any "_Name" is taken as declared.
        public bool HasProperty(string name) =>
            !string.IsNullOrEmpty(name) && (name[0] == '_' || floats.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name) || matrices.ContainsKey(name));

        public void EnableKeyword(string keyword)
        {
            if (!keywords.Contains(keyword)) keywords.Add(keyword);
        }
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        /// <summary>
        /// Always true and nothing is activated in this stub, whereas Unity sets up the pass for
        /// immediate drawing and returns false when it cannot.
        /// </summary>
        public bool SetPass(int pass) => true;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, float> gFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> gVectors = new Dictionary<string, Vector4>();
        static readonly Dictionary<string, Texture> gTextures = new Dictionary<string, Texture>();

        Shader(string name) { this.name = name; }

        // One Shader object per name; any non-empty name is found.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // A name seen for the first time makes a new Shader here, where Unity returns null for
            // a shader it cannot find.
            if (!shaders.TryGetValue(name, out var s) || s == null) shaders[name] = s = new Shader(name);
            return s;
        }

        /// <summary>
        /// Fixed true in this stub; Unity reports false when the shader cannot run on the current
        /// hardware.
        /// </summary>
        public bool isSupported => true;
        public int maximumLOD { get; set; } = -1;
        public static int globalMaximumLOD { get; set; } = -1;

        public static void SetGlobalFloat(string name, float value) => gFloats[name] = value;
        public static float GetGlobalFloat(string name) => gFloats.TryGetValue(name, out var v) ? v : 0f;
        public static void SetGlobalVector(string name, Vector4 value) => gVectors[name] = value;
        public static Vector4 GetGlobalVector(string name) => gVectors.TryGetValue(name, out var v) ? v : default;
        public static void SetGlobalColor(string name, Color value) => gVectors[name] = new Vector4(value.r, value.g, value.b, value.a);
        public static void SetGlobalTexture(string name, Texture value) => gTextures[name] = value;
        public static Texture GetGlobalTexture(string name) => gTextures.TryGetValue(name, out var v) ? v : null;

        internal static void ResetState()
        {
            shaders.Clear();
            gFloats.Clear();
            gVectors.Clear();
            gTextures.Clear();
            globalMaximumLOD = -1;
        }
    }
}
