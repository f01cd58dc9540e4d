// Stand-in for the Unity engine (UnityEngine): Texture, Texture2D, RenderTexture, Graphics, GL. Plain replacement, no GPU.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        bool inUse;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public static RenderTexture active { get; set; }

        public void DiscardContents() { }
        public void MarkRestoreExpected() { }

        // A free temporary of the same size and format is reused, else a new one is made.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            var rt = pool.FirstOrDefault(r => !r.inUse && r && r.width == width && r.height == height && r.depth == depthBuffer && r.format == format);
            if (rt == null)
            {
                rt = new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer " + (pool.Count + 1) };
                pool.Add(rt);
            }
            rt.inUse = true;
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if ((object)temp != null) temp.inUse = false;
        }

        internal static void ResetState()
        {
            pool.Clear();
            active = null;
        }
    }

    public static class Graphics
    {
        // Like the engine, the material's _MainTex becomes the source and the destination becomes the active target.
        public static void Blit(Texture source, RenderTexture dest, Material mat = null, int pass = -1)
        {
            if (mat != null && source != null) mat.mainTexture = source;
            RenderTexture.active = dest;
        }

        /// <summary>
        /// DrawMeshNow and every GL call below have empty bodies here, so nothing is drawn, unlike
        /// Unity's immediate drawing.
        /// </summary>
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    public static class GL
    {
        public const int QUADS = 7;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
    }
}
