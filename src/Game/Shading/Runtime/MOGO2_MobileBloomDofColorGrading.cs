/*
 * Attaches to a camera and keeps a combined bloom, depth-of-field and color-grading post effect
 * registered in that camera's post-process pass. OnEnable first enables the post-process pass. It
 * then reuses and re-initializes an existing effect, or creates and adds a new one. Only in the
 * creation path does it replace a non-ARGB32 RTT output with an ARGB32 texture. Each frame Update
 * copies the inspector fields into the effect. OnDisable removes the effect from the pass.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
	// 将所有的效果组合到一个RenderTexture临时文件中处理，然后输出最终结果。
	// 参数说明：颜色矩阵
	// ColorMatrix0	(1,      0,      0,      0)
	// ColorMatrix1	(0,      1,      0,      0)
	// ColorMatrix2	(0,      0,      1,      0)
	[RequireComponent(typeof(Camera))]
	[DisallowMultipleComponent]
	[AddComponentMenu("Image Effects/MOGO2 Mobile Bloom Dof ColorGrading")]
	public class MOGO2_MobileBloomDofColorGrading : MonoBehaviour
	{
		public enum DOFPATTERN
		{
			DOFP_DEPTH = 1,
			DOFP_HEIGHT = -1,
			DOFP_BOTH = 0,
		}

		public MOGO2_ScreenDistortionEffect ScreenDistortion;
		public MOGO2_LightShaftEffect LightShaft;
		public Transform FocusTransform;
		public Texture2D ColorChart2D;
		/// <summary>
		/// Set in OnEnable and cleared in OnDisable. While it is null, applyParams does nothing.
		/// </summary>
		private PostProcessMobileBloomDofColorGrading bloomDofColorGrading;

		// 景深参数设置
		public int DownScale = 4;
		public DOFPATTERN DOFPattern = DOFPATTERN.DOFP_HEIGHT;
		public float DOFApature = 1.0f;

		// 泛光参数设置
		public float BloomStrength = 0.45f;
		public float BloomCutoff = 0.4f;

		// 颜色分级
		public int CGQualityLevel = 1;

		public Vector4 ColorMatrix0 = new Vector4(1, 0, 0, 0);
		public Vector4 ColorMatrix1 = new Vector4(0, 1, 0, 0);
		public Vector4 ColorMatrix2 = new Vector4(0, 0, 1, 0);
		public float Saturation = 1.0f;
		public Color SelColor = Color.white;
		public Color TargetColor = Color.white;

		void Start()
		{
		}
		
		
		/// <summary>
		/// Requires both image-effect and render-texture support from the device.
		/// </summary>
		bool Supported()
		{
			return SystemInfo.supportsImageEffects && SystemInfo.supportsRenderTextures;
		}
		
		
		/// <summary>
		/// Disabling the component also stops Update, so parameters are no longer pushed.
		/// </summary>
		bool CheckSupport()
		{
			if (!Supported())
			{
				enabled = false;
				return false;
			}
			return true;
		}

		void OnEnable()
		{
			if (!CheckSupport()) return;
			// Enables the post-process pass first so the lookup below can find it.
			PostProcessRenderPass.EnablePostProcessRenderPassFor(GetComponent<Camera>());
			RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(GetComponent<Camera>());
			if (pipeline == null) return;
			PostProcessRenderPass ppRenderPass = pipeline.GetRenderPass(RenderPassID.RPID_POSTPROCESS) as PostProcessRenderPass;
			if (ppRenderPass == null) return;
			bloomDofColorGrading = ppRenderPass.GetPostEffect(PostProcessEffectID.PPEID_BLOOMDOFCG) as PostProcessMobileBloomDofColorGrading;
			// When an effect is already registered it is re-initialized and the method returns
			// early, so the RTT format check below runs only when a new effect is created.
			if (bloomDofColorGrading != null)
			{
				bloomDofColorGrading.Initialize();
				return;
			}
			else
			{
				bloomDofColorGrading = new PostProcessMobileBloomDofColorGrading();
				if (bloomDofColorGrading != null) ppRenderPass.AddPostEffects(PostProcessEffectID.PPEID_BLOOMDOFCG, bloomDofColorGrading);
			}

			RenderToTextureRenderPass rttRenderPass = pipeline.GetRenderPass(RenderPassID.RPID_RTT) as RenderToTextureRenderPass;
			// Swaps in an ARGB32 texture at the camera's pixel size with a 16-bit depth buffer and
			// point filtering. Destroy removes the old texture at the end of the frame.
			if (rttRenderPass != null && rttRenderPass.RTOutput != null && rttRenderPass.RTOutput.format != RenderTextureFormat.ARGB32)
			{
				Destroy(rttRenderPass.RTOutput);
				rttRenderPass.RTOutput = new RenderTexture(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight, 16, RenderTextureFormat.ARGB32);
				rttRenderPass.RTOutput.filterMode = FilterMode.Point;
			}
		}

		/// <summary>
		/// Removes the effect only if one is registered under PPEID_BLOOMDOFCG, then drops this
		/// component's reference to it.
		/// </summary>
		void OnDisable()
		{
			RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(GetComponent<Camera>());
			if (pipeline == null) return;
			PostProcessRenderPass ppRenderPass = pipeline.GetRenderPass(RenderPassID.RPID_POSTPROCESS) as PostProcessRenderPass;
			if (ppRenderPass == null) return;
			PostProcessMobileBloomDofColorGrading tmpBloomDofColorGrading = ppRenderPass.GetPostEffect(PostProcessEffectID.PPEID_BLOOMDOFCG) as PostProcessMobileBloomDofColorGrading;
			if (tmpBloomDofColorGrading == null) return;
			ppRenderPass.RemovePostEffects(PostProcessEffectID.PPEID_BLOOMDOFCG);
			bloomDofColorGrading = null;
		}

		/// <summary>
		/// Inspector edits reach the effect on the next frame.
		/// </summary>
		void Update()
		{
			applyParams();
		}

		void applyParams()
		{
			if (bloomDofColorGrading != null)
			{
				bloomDofColorGrading.ScreenDistortion = ScreenDistortion;
				bloomDofColorGrading.LightShaft = LightShaft;
				//景深效果参数
				//type>0  = depth dof
				//type<0  = height dof
				//type=0 =both
				bloomDofColorGrading.DOFPattern = (int)DOFPattern;
				bloomDofColorGrading.DownScale = DownScale;
				bloomDofColorGrading.FocusTransform = FocusTransform;
				bloomDofColorGrading.DOFApature = DOFApature;

				//泛光效果参数
				bloomDofColorGrading.BloomStrength = BloomStrength;
				bloomDofColorGrading.BloomCutoff = BloomCutoff;

				//颜色分级参数
				bloomDofColorGrading.QualityLevel = CGQualityLevel;
				// A level above 0 sends the color matrices, selection colors and saturation. A
				// level of 0 or below sends only the color chart.
				if (CGQualityLevel > 0)
				{
					bloomDofColorGrading.ColorMatrix0 = ColorMatrix0;
					bloomDofColorGrading.ColorMatrix1 = ColorMatrix1;
					bloomDofColorGrading.ColorMatrix2 = ColorMatrix2;
					bloomDofColorGrading.SelColor = SelColor;
					bloomDofColorGrading.TargetColor = TargetColor;
					bloomDofColorGrading.Saturation = Saturation;
				}
				else bloomDofColorGrading.ColorChart = ColorChart2D;
			}
		}
	}
}
