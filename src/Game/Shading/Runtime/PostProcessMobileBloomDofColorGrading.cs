/*
 * Combines bloom, depth-of-field blur and colour grading for one camera through a single material
 * with several passes. CreateResources loads the shader when none is assigned, builds the material
 * and switches the temporary targets to ARGB32. Each Draw sets the global and material parameters,
 * choosing a colour lookup texture at quality 0 and a colour matrix at higher levels. It then
 * downsamples the input into reduced targets, blurs them, and can run a light-shaft effect. Pass 0
 * merges the blurred textures, and a final pass, routed through ScreenDistortion when that is
 * enabled, composites everything from _RTInput into _RTOutput. The temporary targets are released
 * before Draw returns.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
    public class PostProcessMobileBloomDofColorGrading : PostProcessEffect
    {
        /// <summary>
        /// Divides the camera resolution for the blur targets. Values below 1 are treated as 1 at
        /// the width and height computation.
        /// </summary>
        public int          DownScale = 4;
        public float        DOFApature = 1.0f;
        public float        BloomStrength = 0.45F;
        public float        BloomCutoff = 0.4F;
        public int          DOFPattern = 0;
        public Transform    FocusTransform;
        /// <summary>
        /// Only proxies colorChart2D. The equality check just skips redundant assignments.
        /// </summary>
        public Texture2D    ColorChart       { get { return colorChart2D; }
                                               set { if (colorChart2D != value) {
                                                         colorChart2D = value; 
                                                       } 
                                               } 
                                             }
        public Texture2D    colorChart2D;
        ///ColorMatrix 矩阵参数来调整色调
        public Vector4                  ColorMatrix0  = new Vector4(1, 0, 0, 0);
        public Vector4                  ColorMatrix1  = new Vector4(0, 1, 0, 0);
        public Vector4                  ColorMatrix2  = new Vector4(0, 0, 1, 0);
        public float                    Saturation = 1f;
        public Vector4  SelColor = new Vector4(1f, 1f, 1f, 1f);
        public Vector4  TargetColor = new Vector4(1f, 1f, 1f, 1f);
        private Camera                  _cam;
        private Transform               _transform;
        public MOGO2_ScreenDistortionEffect ScreenDistortion;
        public MOGO2_LightShaftEffect LightShaft;

        protected override bool CreateResources()
        {
            if (!base.CreateResources())
            {
                return false;
            }

            if (!_ApplyShader)
            {
                // The shader is loaded by name only when none was assigned beforehand.
                _ApplyShader = ShaderUtils.ShaderRuntime.loader.Find("MOGO2/PostProcess/MOGO2_MobileBloomDofColorGrading");
            }

            // Returning false keeps the effect uninitialized, so the base Draw refuses to run it.
            if (!IsShaderSupported())
            {
                return false;
            }

            if (!_ApplyMateral)
            {
                _ApplyMateral = new Material(_ApplyShader);
                // DontSave keeps the runtime material from being saved with the scene.
                _ApplyMateral.hideFlags = HideFlags.DontSave;
            }

            // Used by the three temporary blur targets in Draw.
            _RTFormat = RenderTextureFormat.ARGB32;

            return true;
        }

        public override bool Draw()
        {
            if (!base.Draw())
            {
                return false;
            }

            Shader.SetGlobalFloat("_BloomCutoff",   BloomCutoff);
            Shader.SetGlobalFloat("_BloomStrength", BloomStrength);
            Shader.SetGlobalFloat("_DOFApature",    DOFApature);

            // Quality 0 uses the lookup texture, which then has to be non-null, and selects the
            // final passes 4 or 6. Higher levels use the colour matrix uniforms and select passes
            // 3 or 5.
            if (_QualityLevel < 1)
            {
                _ApplyMateral.SetTexture("_ClutTex", colorChart2D);
                float h = colorChart2D.height;
                // With a chart of height 16, ScaleBias is (0.9375, 0.03125, 16, 0.0625), so a 0..1
                // coordinate is scaled and offset onto texel centres.
                float b = (h - 1) / h;
                float o = 0.5f / h;
                Vector4 ScaleBias = new Vector4(b, o, h, 1 / h);
                _ApplyMateral.SetVector("_ScaleBias", ScaleBias);
            }
            else
            {
                _ApplyMateral.SetVector("_ColorMatrix0", ColorMatrix0);
                _ApplyMateral.SetVector("_ColorMatrix1", ColorMatrix1);
                _ApplyMateral.SetVector("_ColorMatrix2", ColorMatrix2);
                _ApplyMateral.SetFloat("_Saturation", Saturation);
                _ApplyMateral.SetVector("_SelColor", SelColor);
                _ApplyMateral.SetVector("_TargetColor", TargetColor);
            }

            // For example, a 1920x1080 camera with DownScale 4 gives 480x270 for blurTarget0 and
            // blurTarget1, and 240x135 for blurTarget2.
            int width = _HostCamera.pixelWidth / Mathf.Max(DownScale, 1);
            int height = _HostCamera.pixelHeight / Mathf.Max(DownScale, 1);

            RenderTexture blurTarget0 = RenderTexture.GetTemporary(width / 1, height / 1, 0, _RTFormat);
            blurTarget0.filterMode = FilterMode.Bilinear;
            blurTarget0.useMipMap = false;
            blurTarget0.wrapMode = TextureWrapMode.Clamp;

            RenderTexture blurTarget1 = RenderTexture.GetTemporary(width / 1, height / 1, 0, _RTFormat);
            blurTarget1.filterMode = FilterMode.Bilinear;
            blurTarget1.useMipMap = false;
            blurTarget1.wrapMode = TextureWrapMode.Clamp;

            RenderTexture blurTarget2 = RenderTexture.GetTemporary(width / 2, height / 2, 0, _RTFormat);
            blurTarget2.filterMode = FilterMode.Bilinear;
            blurTarget2.useMipMap = false;
            blurTarget2.wrapMode = TextureWrapMode.Clamp;

            // FocusTransform has to be set. dofHight is the camera's height above the focus and
            // dofDir the focus distance along the camera's forward axis. DOFPattern 0 yields
            // (1/height, 1/distance), 1 yields (0, 1/distance) and -1 yields (1/height, 0). A
            // focus at the camera's height or depth gives an infinite component.
            float dofHight = _HostCamera.transform.position.y - FocusTransform.position.y;
            float dofDir = Vector3.Dot(FocusTransform.position - _HostCamera.transform.position, _HostCamera.transform.forward);
            Shader.SetGlobalVector("_DepthFar", new Vector4((Mathf.Clamp01(1.0f - DOFPattern) / dofHight), Mathf.Clamp01(1.0f + DOFPattern) / dofDir, 0, 0));
            
            blurTarget0.DiscardContents();
            Graphics.Blit(_RTInput, blurTarget0);

            blurTarget1.DiscardContents();
            // Pass 1 runs twice: blurTarget1 receives the blur at reduced size, and blurTarget2
            // blurs that result again at half its size.
            Graphics.Blit(blurTarget0, blurTarget1, _ApplyMateral, 1);

            blurTarget2.DiscardContents();
            Graphics.Blit(blurTarget1, blurTarget2, _ApplyMateral, 1);

            bool enableLS = (LightShaft != null) && LightShaft.enabled;

            // With a light shaft, it reads blurTarget1 and writes into blurTarget0, which frees
            // blurTarget1 for the pass 0 result. Without a light shaft, blurTarget0 is the free
            // target.
            if (enableLS)
            {
                blurTarget0.DiscardContents();
                LightShaft.Draw(blurTarget1, blurTarget0);
                blurTarget1.DiscardContents();
            }
            else
            {
                blurTarget0.DiscardContents();
            }

            // _BlurTexA is the light-shaft output when enabled and the first blur otherwise.
            // _BlurTexB is always the smaller blur.
            _ApplyMateral.SetTexture("_BlurTexA", enableLS ? blurTarget0 : blurTarget1);
            _ApplyMateral.SetTexture("_BlurTexB", blurTarget2);

            // 做一个Pass0，完成对LightShaft和Bloom的混合, 完成色调变换得到TextureC
            Graphics.Blit(null, enableLS ? blurTarget1 : blurTarget0, _ApplyMateral, 0);

            // Pass 0 reads only material textures, hence its null source. Its output, in whichever
            // target was free, becomes _BlurTexD for the final composite pass.
            _ApplyMateral.SetTexture("_BlurTexD", enableLS ? blurTarget1 : blurTarget0);

            // Render The Original Image
            if (_RTOutput != null)
            {
                // The output is fully overwritten below. A null _RTOutput makes the final blit
                // draw to the screen instead.
                _RTOutput.DiscardContents();
            }
            
            if (ScreenDistortion != null && ScreenDistortion.enabled)
            {
                // Passes 6 and 5 mirror the non-distortion passes 4 and 3, split by the same
                // quality test.
                ScreenDistortion.Draw(_RTInput, _RTOutput, _ApplyMateral, _QualityLevel < 1 ? 6 : 5);
            }
            else
            {
                Graphics.Blit(_RTInput, _RTOutput, _ApplyMateral, _QualityLevel < 1 ? 4 : 3);
            }

            // The temporaries are returned to Unity's pool every frame and requested again on the
            // next Draw.
            RenderTexture.ReleaseTemporary(blurTarget0);
            RenderTexture.ReleaseTemporary(blurTarget1);
            RenderTexture.ReleaseTemporary(blurTarget2);

            RenderTexture.active = null;

            return true;
        }
    }
}
