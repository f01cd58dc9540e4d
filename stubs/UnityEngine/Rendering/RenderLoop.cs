// Stand-in for the Unity engine (UnityEngine): the end-of-frame render pass (visibility messages, camera messages). No renderer.
namespace UnityEngine
{
    internal static class RenderLoop
    {
        static readonly HashSet<Renderer> visible = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<Camera> busy = new HashSet<Camera>(ReferenceEqualityComparer.Instance);

        internal static void RenderFrame()
        {
            UpdateVisibility();
            foreach (var cam in Object.FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray())
                if (cam.isActiveAndEnabled) RenderCamera(cam);
        }

        // OnBecameVisible / OnBecameInvisible when an enabled renderer's bounds enter or leave the main camera's frustum.
        // As in the engine they reach disabled behaviours too (scripts re-enable themselves there).
        static void UpdateVisibility()
        {
            var cam = Camera.main;
            var planes = cam != null ? GeometryUtility.CalculateFrustumPlanes(cam) : null;
            var now = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
            if (planes != null)
                foreach (var r in Object.FindObjectsOfType<Renderer>())
                    if (r.enabled && GeometryUtility.TestPlanesAABB(planes, r.bounds)) now.Add(r);
            foreach (var r in visible.Where(r => !now.Contains(r)).ToArray())
            {
                visible.Remove(r);
                Send(r, "OnBecameInvisible");
            }
            foreach (var r in now)
                if (visible.Add(r)) Send(r, "OnBecameVisible");
        }

        static void Send(Renderer r, string message)
        {
            if (r.destroyed || r.gameObject == null || !r.gameObject.activeInHierarchy) return;
            foreach (var c in r.gameObject.GetComponents<MonoBehaviour>())
                if (!c.destroyed && r.gameObject.activeInHierarchy) Messages.Call(c, message, null, false);
        }

        // OnPostRender on the camera's components, then their OnRenderImage in order: the first gets a temporary
        // of the camera's pixel size, each passes its destination on, the last writes to targetTexture (null: the screen).
        internal static void RenderCamera(Camera cam)
        {
            if (cam == null || !busy.Add(cam)) return;
            var previous = Camera.current;
            Camera.current = cam;
            try
            {
                var comps = cam.GetComponents<Component>();
                foreach (var c in comps) Messages.Invoke(c, "OnPostRender");
                var effects = comps.Where(c => c is Behaviour b && b.isActiveAndEnabled && Messages.Find(c.GetType(), "OnRenderImage", 2) != null).ToList();
                if (effects.Count == 0) return;
                int w = cam.pixelWidth, h = cam.pixelHeight;
                var source = RenderTexture.GetTemporary(w, h, 24);
                for (int i = 0; i < effects.Count; i++)
                {
                    var dest = i == effects.Count - 1 ? cam.targetTexture : RenderTexture.GetTemporary(w, h);
                    Messages.Invoke(effects[i], "OnRenderImage", source, dest);
                    RenderTexture.ReleaseTemporary(source);
                    source = dest;
                }
            }
            finally
            {
                Camera.current = previous;
                busy.Remove(cam);
            }
        }

        // Clears the rendering state that outlives a scene (for the host's Reset).
        internal static void Reset()
        {
            visible.Clear();
            busy.Clear();
            Camera.current = null;
            Shader.ResetState();
            RenderTexture.ResetState();
            QualitySettings.ResetState();
            LightmapSettings.lightProbes = null;
        }
    }
}
