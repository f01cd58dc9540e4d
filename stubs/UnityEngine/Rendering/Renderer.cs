// Stand-in for the Unity engine (UnityEngine): Renderer and its kinds, MeshFilter, Mesh. Plain replacement, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set
            {
                if (mats.Length == 0) mats = new Material[1];
                mats[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])mats.Clone();
            set => mats = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // The first use makes a copy of the shared material for this renderer alone, named "<name> (Instance)".
        public Material material => Instance(0);

        public Material[] materials
        {
            get
            {
                var a = new Material[mats.Length];
                for (int i = 0; i < a.Length; i++) a[i] = Instance(i);
                return a;
            }
        }

        Material Instance(int i)
        {
            var m = i < mats.Length ? mats[i] : null;
            if (m == null) return null;
            if ((object)m.owner != this)
            {
                m = new Material(m) { name = m.name + " (Instance)", owner = this };
                mats[i] = m;
            }
            return m;
        }

        Mesh LocalMesh() => GetComponent<MeshFilter>()?.sharedMesh;

        // The world-space box around the mesh's bounds (a point at the object's position without a mesh).
        public Bounds bounds
        {
            get
            {
                var mesh = LocalMesh();
                var b = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                var m = transform.localToWorldMatrix;
                var c = m.MultiplyPoint3x4(b.center);
                var e = b.extents;
                var we = new Vector3(
                    Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                    Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                    Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
                return new Bounds(c, we * 2f);
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices
        {
            get => Copy(verts);
            set
            {
                verts = Copy(value);
                // Setting vertices recalculates the bounds in this stub, unlike Unity, where only
                // assigning triangles does so and RecalculateBounds must be called after changing
                // vertices.
                RecalculateBounds();
            }
        }
        /// <summary>
        /// Any length is kept in this stub, unlike Unity, which rejects a uv array whose length
        /// differs from the vertex count.
        /// </summary>
        public Vector2[] uv { get => Copy(uvs); set => uvs = Copy(value); }
        public int[] triangles
        {
            get => Copy(tris);
            set
            {
                // Indices are not checked in this stub, unlike Unity, which refuses triangles that
                // reference vertices out of range.
                tris = Copy(value);
                RecalculateBounds();
            }
        }
        public int vertexCount => verts.Length;
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0)
            {
                bounds = default;
                return;
            }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        internal override Object CloneObject()
        {
            var m = (Mesh)base.CloneObject();
            m.verts = Copy(verts);
            m.uvs = Copy(uvs);
            m.tris = Copy(tris);
            return m;
        }
    }
}
