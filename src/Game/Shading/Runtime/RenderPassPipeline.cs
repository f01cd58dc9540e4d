/*
 * Attaches one pipeline component per camera and runs its passes in ascending RenderPassID order.
 * Each frame Update calls every pass's Update with the shared _RTOut reference, which is where the
 * render-to-texture pass stores its target, and then advances the frame counter. OnPostRender
 * hands that same texture to every pass's PostRender. Passes are added with the host camera
 * assigned and are then initialized. Removing a pass only uninitializes it, so it can be reused.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Shading.Runtime
{
    public static class RenderPassPipelineManager
    {
        /// <summary>
        /// The camera must be non-null. The component is created on demand, so every caller gets a
        /// pipeline.
        /// </summary>
        public static RenderPassPipeline GetPipeline(Camera camera)
        {
            RenderPassPipeline pipeline = camera.gameObject.GetComponent<RenderPassPipeline>();
            if (pipeline != null)
            {
                return pipeline;
            }

            camera.gameObject.AddComponent<RenderPassPipeline>();

            pipeline = camera.gameObject.GetComponent<RenderPassPipeline>();

            return pipeline;
        }
    }

    [DisallowMultipleComponent]
    public class RenderPassPipeline : MonoBehaviour
    {
        private Camera          _Camera;
        private RenderTexture   _RTOut;
        private bool            _HasPostProcess;
        /// <summary>
        /// Passed to every pass each frame and incremented afterwards. As a uint, it wraps after
        /// overflow.
        /// </summary>
        private uint            _FrameID;

        private SortedDictionary<int, RenderPass> _RenderPasses = new SortedDictionary<int, RenderPass>();

        public Camera camera
        {
            get { return _Camera; }
            set { _Camera = value; }
        }

        public bool HasPostProcess
        {
            get { return _HasPostProcess; }
            set { _HasPostProcess = value; }
        }

        void Awake()
        {
        }

        void Start()
        {
        }

        void OnEnable()
        {
            // Passes registered before a disable and enable cycle are discarded, after OnDisable
            // uninitialized them, so they have to be enabled again through the static Enable
            // functions.
            _RenderPasses.Clear();
        }

        void OnDisable()
        {
            foreach (KeyValuePair<int, RenderPass> item in _RenderPasses)
            {
                if (item.Value != null)
                {
                    item.Value.UnInitialize();
                }
            }
        }

        void Update()
        {
            if (_RenderPasses.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<int, RenderPass> item in _RenderPasses)
            {
                if (item.Value != null)
                {
                    // Passes run in ascending ID order. Any pass may replace _RTOut, and later
                    // passes see the new value.
                    item.Value.Update(_FrameID, ref _RTOut);
                }
            }

            _FrameID++;
        }

        void OnPostRender()
        {
            foreach (KeyValuePair<int, RenderPass> item in _RenderPasses)
            {
                if (item.Value != null)
                {
                    // Each pass receives the texture left in _RTOut by the Update step.
                    item.Value.PostRender(ref _RTOut);
                }
            }
        }

        public void AddRenderPass(RenderPassID rpid, RenderPass rp)
        {
            if (rp == null)
            {
                return;
            }

            // An existing entry is re-initialized and the incoming rp is ignored, which keeps the
            // stored instance and its counters.
            if (_RenderPasses.ContainsKey((int)rpid))
            {
                _RenderPasses[(int)rpid].Initialize();
                return;
            }

            // HostCamera is set before Initialize because CreateCameraRT reads it.
            rp.HostCamera = base.gameObject.GetComponent<Camera>();
            rp.Initialize();

            _RenderPasses.Add((int)rpid, rp);
        }

        public void RemoveRenderPass(RenderPassID rpid)
        {
            if (!_RenderPasses.ContainsKey((int)rpid))
            {
                return;
            }

            // 保留在列表中以便再次添加时重用，未初始化的渲染过程不再参与计数
            _RenderPasses[(int)rpid].UnInitialize();
        }

        public RenderPass  GetRenderPass(RenderPassID rpid)
        {
            if (!_RenderPasses.ContainsKey((int)rpid))
            {
                return null;
            }

            return _RenderPasses[(int)rpid];
        }
    }
}
