/*
 * Runs an ordered chain of PostProcessEffect instances on a camera's off-screen scene texture and
 * writes the last result to the screen. The static Enable and Disable functions keep a per-camera
 * reference count. Enabling also enables the render-to-texture pass, and disabling drops one
 * reference from it. Effects are keyed by PostProcessEffectID in a sorted map, so lower IDs run
 * first. PostRender passes each effect's output to the next one, alternating between the scene
 * texture and a single temporary, with the last effect writing to null, which is the screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Game.Shading.Runtime
{
    public static class PostProcessRenderPassSettings
    {
        /// <summary>
        /// When false, EnablePostProcessRenderPassFor always returns false and
        /// DisablePostProcessRenderPassFor does nothing.
        /// </summary>
        public static bool Enable = true;
    }

    public class PostProcessRenderPass : RenderPass
    {
        /// <summary>
        /// The number of successful Enable calls not yet matched by a Disable call.
        /// </summary>
        private int                 _postProcessTotalCount;
        /// <summary>
        /// Sorted by effect ID, which sets the order effects run in PostRender.
        /// </summary>
        private SortedDictionary<int, PostProcessEffect>    _postEffects = new SortedDictionary<int, PostProcessEffect>();

        /// <summary>
        /// 打开后处理
        /// </summary>
        public static bool EnablePostProcessRenderPassFor(Camera camera)
        {
            if (!PostProcessRenderPassSettings.Enable)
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

            // Each successful enable also adds one RTT reference, and the Disable path releases it
            // through DisableRTTRenderPassFor.
            if (!RenderToTextureRenderPass.EnableRTTRenderPassFor(camera))
            {
                return false;
            }

            RenderToTextureRenderPass rttRP = (RenderToTextureRenderPass)pipeline.GetRenderPass(RenderPassID.RPID_RTT);
            if (rttRP == null)
            {
                return false;
            }

            // RemoveRenderPass only uninitializes, so an earlier instance stays in the pipeline
            // and is reused here along with its count.
            PostProcessRenderPass postRP = (PostProcessRenderPass)pipeline.GetRenderPass(RenderPassID.RPID_POSTPROCESS);
            if (postRP == null)
            {
                postRP = new PostProcessRenderPass();
            }

            // When the ID is already registered, the pipeline re-initializes the stored pass
            // instead of adding a new one.
            pipeline.AddRenderPass(RenderPassID.RPID_POSTPROCESS, postRP);

            postRP._postProcessTotalCount++;

            pipeline.HasPostProcess = true;

            if (Application.isEditor)
            {
                Debug.Log("EnablePostProcessRenderPassFor : " + camera.name);
            }

            return true;
        }

        /// <summary>
        /// 关闭后处理
        /// </summary>
        public static void DisablePostProcessRenderPassFor(Camera camera)
        {
            if (!PostProcessRenderPassSettings.Enable)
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

            PostProcessRenderPass postRP = (PostProcessRenderPass)pipeline.GetRenderPass(RenderPassID.RPID_POSTPROCESS);
            // An uninitialized pass has already reached zero, so extra disables stop here instead
            // of driving the count negative.
            if (postRP == null || !postRP.Initialized)
            {
                return;
            }

            postRP._postProcessTotalCount--;

            // Only the last reference removes the pass. For example, two Enable calls need two
            // Disable calls.
            if (postRP._postProcessTotalCount == 0)
            {
                pipeline.RemoveRenderPass(RenderPassID.RPID_POSTPROCESS);
                pipeline.HasPostProcess = false;
            }

            RenderToTextureRenderPass.DisableRTTRenderPassFor(camera);

            if (Application.isEditor)
            {
                Debug.Log("DisablePostProcessRenderPassFor : " + camera.name);
            }
        }

        /// <summary>
        /// A duplicate ID is rejected without initializing the new effect. HostCamera is assigned
        /// after Initialize, so an effect's CreateResources cannot depend on the camera.
        /// </summary>
        public bool AddPostEffects(PostProcessEffectID index, PostProcessEffect effect)
        {
            if (_postEffects.ContainsKey((int)index))
            {
                return false;
            }

            effect.Initialize();

            effect.HostCamera = _HostCamera;

            _postEffects.Add((int)index, effect);

            return true;
        }

        public bool RemovePostEffects(PostProcessEffectID index)
        {
            if (!_postEffects.ContainsKey((int)index))
            {
                return false;
            }

            PostProcessEffect effect = _postEffects[(int)index];
            if (effect != null)
            {
                effect.UnInitialize();
            }

            _postEffects.Remove((int)index);

            // Dropping the last effect releases one enable reference, and the pass stays active if
            // other references remain.
            if (_postEffects.Count == 0)
            {
                DisablePostProcessRenderPassFor(_HostCamera);
            }

            return true;
        }

        public PostProcessEffect GetPostEffect(PostProcessEffectID index)
        {
            if (_postEffects.ContainsKey((int)index))
            {
                return _postEffects[(int)index];
            }

            return null;
        }

        public override bool PostRender(ref RenderTexture input)
        {
            if (!base.PostRender(ref input))
            {
                return false;
            }

            _RTInput  = input;
            _RTOutput = null;
            // With a single effect, _RTOutput stays null and that effect draws straight to the
            // screen. With more than one, a same-size temporary serves as the second ping-pong
            // target.
            if (_postEffects.Count > 1)
            {
                _RTOutput = RenderTexture.GetTemporary(input.width, input.height, 0, SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565) ? RenderTextureFormat.RGB565 : RenderTextureFormat.Default);
                _RTOutput.filterMode = FilterMode.Bilinear;
            }

            // The temporary is kept here because _RTOutput is reassigned during the loop, and it
            // still has to be released.
            RenderTexture orginalInput = _RTOutput;

            int index = 0;

            foreach (KeyValuePair<int, PostProcessEffect> item in _postEffects)
            {
                index++;

                PostProcessEffect effect = item.Value;
                if (effect == null)
                {
                    continue;
                }

                effect.RTInput = _RTInput;
                effect.RTOutput = _RTOutput;

                effect.Draw();

                // Tracing three effects with scene texture S and temporary T: the first draws S
                // into T, the second T into S, and the third S into null, the screen. With two
                // effects, the second draws T into null.
                if (index < _postEffects.Count)
                {
                    _RTInput = effect.RTOutput;
                    _RTOutput = index == _postEffects.Count - 1 ? null : effect.RTInput;
                }
            }

            if (orginalInput != null)
            {
                // Released after the whole chain has run, since effects in the middle read from
                // it.
                RenderTexture.ReleaseTemporary(orginalInput);
            }

            return true;
        }

        /// <summary>
        /// This pass has no camera or targets of its own, because it draws from the texture handed
        /// to PostRender.
        /// </summary>
        protected override bool CreateCameraRT()
        {
            return true;
        }

        protected override bool DestroyCameraRT()
        {
            return true;
        }
    }
}
