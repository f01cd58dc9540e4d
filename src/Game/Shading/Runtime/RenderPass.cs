/*
 * Base class for the passes that a RenderPassPipeline runs on each camera. It holds input and
 * output textures, an optional off-screen camera with its own layer mask, the host camera and the
 * last frame ID processed. Initialize creates the blit material shared by every pass once, then
 * lets the subclass create its camera and targets. Update gives subclasses one RecreateRT call per
 * distinct frame ID, and PostRender requires the pass to be initialized and given an input
 * texture.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
    public abstract class RenderPass
    {
        protected RenderTexture _RTInput;
        protected RenderTexture _RTOutput;
        protected Camera        _RTCamera;
        protected bool          _Enabled;
        protected bool          _Initialized;
        protected Camera        _HostCamera;
        protected uint          _FrameID;

        /// <summary>
        /// Shared by every pass and created on the first Initialize from "Hidden/BlitCopy". Blur
        /// uses pass 2 and the RTT screen copy uses pass 0.
        /// </summary>
        public static Material g_BlitMaterial = null;

        public static void Blur(Texture src, RenderTexture dest)
        {
            Graphics.Blit(src, dest, g_BlitMaterial, 2);//模糊shader src 原纹理 dest 生成的纹理 下标2为模糊shader的序列
        }

        public RenderTexture RTInput
        {
            get { return _RTInput; }
            set { _RTInput = value; }
        }

        public RenderTexture RTOutput
        {
            get { return _RTOutput; }
            set { _RTOutput = value; }
        }

        public Camera RTCamera
        {
            get { return _RTCamera; }
            set { _RTCamera = value; }
        }

        /// <summary>
        /// -1 sets every bit, so the off-screen camera renders all layers until bits are cleared.
        /// </summary>
        protected int _RTCameraLayerMask = -1;
        public int RTCameraLayerMask
        {
            get { return _RTCameraLayerMask; }
            set { _RTCameraLayerMask = value; }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public bool Initialized
        {
            get { return _Initialized; }
            set { _Initialized = value; }
        }

        public Camera HostCamera
        {
            get { return _HostCamera; }
            set { _HostCamera = value; }
        }

        public uint FrameID
        {
            get { return _FrameID; }
            set { _FrameID = value; }
        }

        public void EnableCullingLayer(string layerName)
        {
            // Clears the named layer's bit, so the off-screen camera stops drawing that layer. The
            // & 0x1F keeps the shift within 0..31: an unknown name gives -1, which becomes bit 31.
            _RTCameraLayerMask &= ~(1 << (LayerMask.NameToLayer(layerName) & 0x1F));
        }

        public void DisableCullingLayer(string layerName)
        {
            // Sets the named layer's bit back, so the off-screen camera draws that layer again.
            _RTCameraLayerMask |= (1 << (LayerMask.NameToLayer(layerName) & 0x1F));
        }

        public void Initialize()
        {
            if (_Initialized)
            {
                return;
            }

            if (g_BlitMaterial == null)
            {
                g_BlitMaterial = new Material(ShaderUtils.ShaderRuntime.loader.Find("Hidden/BlitCopy"));
            }

            // The subclass creates its off-screen camera and targets here. _Initialized is set
            // whatever this returns.
            CreateCameraRT();

            _Initialized = true;
        }

        public void UnInitialize()
        {
            if (!_Initialized)
            {
                return;
            }

            DestroyCameraRT();

            _Initialized = false;
        }

        public virtual bool Update(uint frameId, ref RenderTexture rtResult)
        {
            if (!_Initialized || _HostCamera == null)
            {
                return false;
            }

            // A repeated frame ID still returns true, so overriding Update continues its work and
            // only RecreateRT is skipped. Both counters start at 0, so the first frame after
            // construction skips RecreateRT.
            if (_FrameID == frameId)
            {
                return true;
            }

            _FrameID = frameId;

            RecreateRT();

            return true;
        }

        public virtual bool PostRender(ref RenderTexture input)
        {
            // PostRender overrides rely on this check before using the input texture.
            if (!_Initialized || input == null)
            {
                return false;
            }

            return true;
        }

        protected virtual bool RecreateRT()
        {
            return true;
        }

        protected abstract bool CreateCameraRT();

        protected abstract bool DestroyCameraRT();
    }
}
