/*
 * Redirects a camera's scene rendering into an off-screen texture. When created, it saves the host
 * camera's culling mask, sets it to 0, and uses a disabled camera named "RTTCamera" that copies
 * the host every frame and renders into _RTOutput. With _DoubleRT, it alternates between two
 * textures by frame parity. The rendered texture is published as the global _SceneTexture and
 * returned to the pipeline as _RTOut. PostRender copies it to the screen only when no post-process
 * pass will. Static Enable and Disable functions reference-count the pass per camera.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
    public static class RenderToTextureRenderPassSettings
    {
        public static bool Enable = true;
    }

    public class RenderToTextureRenderPass : RenderPass
    {
        /// <summary>
        /// Restored onto the host camera in DestroyCameraRT.
        /// </summary>
        private int _hostCameraCullingMaskSaved = -1;
        /// <summary>
        /// The number of successful Enable calls not yet matched by a Disable call.
        /// </summary>
        public int _RenderToTextureRefCount;
        /// <summary>
        /// When true, even frames render into _RTOutput and odd frames into _RTOutput_Other.
        /// </summary>
        public bool _DoubleRT = false;
        public RenderTexture _RTOutput_Other;
        private RenderTexture _RTOutput_Final;

        /// <summary>
        /// 打开RTT功能
        /// </summary>
        public static bool EnableRTTRenderPassFor(Camera camera)
        {
            if (!RenderToTextureRenderPassSettings.Enable)
            {
                return false;
            }

            if (null == camera)
            {
                return false;
            }

            RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(camera);
            if (pipeline == null)
            {
                return false;
            }

            RenderToTextureRenderPass rttRP = (RenderToTextureRenderPass)pipeline.GetRenderPass(RenderPassID.RPID_RTT);
            if (rttRP == null)
            {
                // A previously removed instance stays in the pipeline and is reused here along
                // with its count.
                rttRP = new RenderToTextureRenderPass();
            }

            pipeline.AddRenderPass(RenderPassID.RPID_RTT, rttRP);

            rttRP._RenderToTextureRefCount++;

            return true;
        }

        /// <summary>
        /// 关闭RTT rp
        /// </summary>
        public static void DisableRTTRenderPassFor(Camera camera)
        {
            if (!RenderToTextureRenderPassSettings.Enable)
            {
                return;
            }

            if (null == camera)
            {
                return;
            }

            RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(camera);
            if (pipeline == null)
            {
                return;
            }

            RenderToTextureRenderPass rttRP = (RenderToTextureRenderPass)pipeline.GetRenderPass(RenderPassID.RPID_RTT);
            // An uninitialized pass has already dropped to zero, so the count cannot go negative.
            if (rttRP == null || !rttRP.Initialized)
            {
                return;
            }

            rttRP._RenderToTextureRefCount--;

            if (rttRP._RenderToTextureRefCount == 0)
            {
                pipeline.RemoveRenderPass(RenderPassID.RPID_RTT);
            }
        }

        public override bool Update(uint frameId, ref RenderTexture result)
        {
            if (!base.Update(frameId, ref result))
            {
                return false;
            }

            // CopyFrom also copies the host's culling mask and target texture, so both are
            // overwritten afterwards.
            _RTCamera.CopyFrom(_HostCamera);
            _RTCamera.cullingMask = _RTCameraLayerMask;

            // For example, frame 4 renders into _RTOutput and frame 5 into _RTOutput_Other, which
            // RecreateRT creates when _DoubleRT is set.
            _RTOutput_Final = _DoubleRT ? ((frameId % 2) == 0 ? _RTOutput : _RTOutput_Other) : _RTOutput;
            _RTOutput_Final.DiscardContents();

            _RTCamera.targetTexture         = _RTOutput_Final;
            // The camera is disabled, so it renders only through this explicit call.
            _RTCamera.Render();

            Shader.SetGlobalTexture("_SceneTexture", _RTOutput_Final);

            // Handed back to the pipeline as _RTOut, which is the input of the post-process pass.
            result      = _RTOutput_Final;

            return true;
        }

        public override bool PostRender(ref RenderTexture input)
        {
            if (!base.PostRender(ref input))
            {
                return false; 
            }

            RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(_HostCamera);
            if (pipeline == null)
            {
                return false; 
            }

            // Without post-processing, pass 0 of the shared blit material copies the scene texture
            // to the screen, since the destination is null.
            if (!pipeline.HasPostProcess)
            {
                Graphics.Blit(_RTOutput_Final, null, g_BlitMaterial, 0);
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the target only when the host's pixel size changes, keeping its format. It does
        /// this only once _RTOutput exists.
        /// </summary>
        protected override bool RecreateRT()
        {
            int width = _HostCamera.pixelWidth;
            int height = _HostCamera.pixelHeight;
            bool anyChanged = false;

            if (_RTOutput != null)
            {
                if (width != _RTOutput.width || height != _RTOutput.height)
                {
                    RenderTextureFormat rtFormat = _RTOutput.format;
                    UnityEngine.GameObject.Destroy(_RTOutput);
                    // For example, a resize from 1280x720 to 1920x1080 replaces the texture with a
                    // 1920x1080 one with a 16-bit depth buffer and point filtering.
                    _RTOutput = new RenderTexture(width, height, 16, rtFormat);
                    _RTOutput.filterMode = FilterMode.Point;
                    anyChanged = true;
                }
            }

            if (_DoubleRT && _RTOutput != null)
            {
                // The second target is created when it is missing, or rebuilt to follow a resized
                // main target.
                if ((_RTOutput_Other == null ) || anyChanged)
                {
                    CreateDoubleRT();
                }
            }

            return true;
        }

        protected override bool CreateCameraRT()
        {
            if (_RTCamera == null)
            {
                if (_HostCamera == null)
                {
                    return false;
                }

                // Found by name, so every RTT pass shares one camera object.
                GameObject newGo = GameObject.Find("RTTCamera");

                if (newGo == null)
                {
                    newGo = new GameObject("RTTCamera", typeof(Camera));
                    newGo.AddComponent<GUILayer>();
                    _RTCamera = newGo.GetComponent<Camera>();
                    // Disabled so it renders only when Update calls Render.
                    _RTCamera.enabled = false;
                }

                // Reached when an existing "RTTCamera" object was found by name.
                if (_RTCamera == null)
                {
                    _RTCamera = newGo.GetComponent<Camera>();
                }
            }

            _hostCameraCullingMaskSaved = _HostCamera.cullingMask;
            // With mask 0 the host draws no objects, while the RTT camera renders the scene.
            _HostCamera.cullingMask     = 0;

            _RTCamera.gameObject.SetActive(true);

            if (_RTOutput == null)
            {
                // Uses RGB565 when the platform supports it and the default format otherwise, with
                // a 16-bit depth buffer at the host's pixel size.
                _RTOutput = new RenderTexture(_HostCamera.pixelWidth, _HostCamera.pixelHeight, 16, SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565) ? RenderTextureFormat.RGB565 : RenderTextureFormat.Default);
                _RTOutput.filterMode = FilterMode.Point;
            }

            return true;
        }

        protected override bool DestroyCameraRT()
        {
            if (_RTCamera != null)
            {
                _RTCamera.gameObject.SetActive(false);
            }

            if (_RTOutput != null)
            {
                GameObject.DestroyImmediate(_RTOutput);
                _RTOutput = null;
            }

            if (_RTOutput_Other != null)
            {
                GameObject.DestroyImmediate(_RTOutput_Other);
                _RTOutput_Other = null;
            }

            // Gives the host camera back the mask saved in CreateCameraRT.
            _HostCamera.cullingMask = _hostCameraCullingMaskSaved;

            return true;
        }

        private void CreateDoubleRT()
        {
            Debug.Log("CreateDoubleRT");
            if (_RTOutput_Other != null)
            {
                UnityEngine.GameObject.Destroy(_RTOutput_Other);
            }
            // Matches the main target's size, depth and format, so both alternating targets look
            // the same to readers of _SceneTexture.
            _RTOutput_Other = new RenderTexture(_RTOutput.width, _RTOutput.height, _RTOutput.depth, _RTOutput.format);
            _RTOutput_Other.filterMode = FilterMode.Point;
        }
    }
}
