// Stand-in for the Unity engine (UnityEngine): Camera and GeometryUtility. Perspective maths only, no renderer.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

        // The camera rendering right now (set while its OnPostRender / OnRenderImage run), else null.
        public static Camera current { get; internal set; }

        // Camera space looks down -z, as in the engine; scale is left out.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);

        internal float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // 0..1 from the bottom left; z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w = local.z, t = TanHalfFov;
            return new Vector3((local.x / (w * t * aspect) + 1f) * 0.5f, (local.y / (w * t) + 1f) * 0.5f, w);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float d = position.z, t = TanHalfFov;
            float x = (position.x / pixelWidth * 2f - 1f) * d * t * aspect;
            float y = (position.y / pixelHeight * 2f - 1f) * d * t;
            return transform.position + transform.rotation * new Vector3(x, y, d);
        }

        // Copies the settings, the position and rotation, and the layer of the other camera.
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // Renders at once: the camera's OnPostRender and OnRenderImage run.
        public void Render() => RenderLoop.RenderCamera(this);
        public void RenderWithShader(Shader shader, string replacementTag) => RenderLoop.RenderCamera(this);
    }

    // The camera's IMGUI layer; it keeps nothing here.
    public sealed class GUILayer : Behaviour { }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 o = t.position, fw = t.forward;
            float ty = camera.TanHalfFov, tx = ty * camera.aspect;
            var local = new[] { new Vector3(1, 0, tx), new Vector3(-1, 0, tx), new Vector3(0, 1, ty), new Vector3(0, -1, ty) };
            var planes = new Plane[6];
            for (int i = 0; i < 4; i++)
            {
                var n = (t.rotation * local[i]).normalized;
                planes[i] = new Plane(n, -Vector3.Dot(n, o));
            }
            planes[4] = new Plane(fw, -Vector3.Dot(fw, o + fw * camera.nearClipPlane));
            planes[5] = new Plane(-fw, Vector3.Dot(fw, o + fw * camera.farClipPlane));
            return planes;
        }

        // False only when the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (var p in planes)
            {
                var n = p.normal;
                float r = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
                if (Vector3.Dot(n, c) + p.distance + r < 0f) return false;
            }
            return true;
        }
    }
}
