// Stand-in for the Unity engine (UnityEngine): Bounds, Plane, Rect and LayerMask. Plain value types.
using System.Globalization;

namespace UnityEngine
{
    public struct Bounds : IEquatable<Bounds>
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size => extents * 2f;

        public bool Equals(Bounds o) => center.Equals(o.center) && extents.Equals(o.extents);
        public override bool Equals(object o) => o is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(center, extents);
        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }

        public override string ToString() => $"(normal:{normal}, distance:{distance.ToString("F1", CultureInfo.InvariantCulture)})";
    }

    public struct Rect : IEquatable<Rect>
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public bool Equals(Rect o) => x.Equals(o.x) && y.Equals(o.y) && width.Equals(o.width) && height.Equals(o.height);
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }

    public struct LayerMask
    {
        // Unity's built-in layers; any other name gets the next free user layer (8..31), as if the project named it.
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>
        /// An empty or null name gives -1, as in Unity. A name that no project layer uses also
        /// gives -1 in Unity, but here it is added to the list on first use. The stub returns -1
        /// for such a name only once all 32 slots are taken.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            lock (names)
            {
                int i = names.IndexOf(name);
                if (i >= 0) return i;
                if (names.Count >= 32) return -1;
                names.Add(name);
                return names.Count - 1;
            }
        }
    }
}
