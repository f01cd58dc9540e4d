/*
 * Renders DistortionLayer objects with a normal-depth replacement shader into a reduced-size
 * texture every frame. It blurs that texture twice and publishes it as _GlobalNormalDepthTex,
 * together with the clip-range parameters. Callers share one pass per pipeline through a counter
 * that is capped by AllowNormalDepthTotalCount. The helper camera is found or created under a
 * fixed name and is only deactivated on teardown.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
public static class NormalDepthRenderPassSettings
{
	public static bool Enable = true;
	/// <summary>
	/// The maximum number of Enable calls one pass will accept; further calls return false.
	/// </summary>
	public static int AllowNormalDepthTotalCount = 100;
	/// <summary>
	/// Near and far clip are fixed values, independent of the host camera.
	/// </summary>
	public static float CameraNearClip = 0.3f;
	public static float CameraFarClip = 18.0f;
	/// <summary>
	/// Divisor applied to the host's pixel size. For example, 4 turns 1920x1080 into 480x270.
	/// </summary>
	public static int RTScale = 4;
}
	
public class NormalDepthRenderPass : RenderPass
{
	public int NormalDepthTotalCount = 0;
	private Shader  _normalDepthShader = null;
	private int _normalDepthCullingMask = 0;

	/// <summary>
	/// A pass already at the cap refuses the call without counting it. For example, with a cap of
	/// 100, the 101st caller gets false.
	/// </summary>
	public static bool EnableNormalDepthRenderPassFor(Camera camera)
	{
		if (!NormalDepthRenderPassSettings.Enable) return false;
		if (null == camera) return false;
		RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(camera);
		if (pipeline == null) return false;
		NormalDepthRenderPass renderPass = pipeline.GetRenderPass(RenderPassID.RPID_NORMALDEPTH) as NormalDepthRenderPass;
		if (renderPass != null)
		{ 
			if( renderPass.NormalDepthTotalCount >= NormalDepthRenderPassSettings.AllowNormalDepthTotalCount) 
				return false;
		}
		else renderPass = new NormalDepthRenderPass();
		pipeline.AddRenderPass(RenderPassID.RPID_NORMALDEPTH, renderPass);
		renderPass.NormalDepthTotalCount++;
		return true;
	}

	/// <summary>
	/// Decrements only for a registered, initialized pass. The pass is removed when the counter
	/// reaches zero.
	/// </summary>
	public static void DisableNormalDepthRenderPassFor(Camera camera)
	{
		if (!NormalDepthRenderPassSettings.Enable) return;
		if (null == camera) return;
		RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(camera);
		if (pipeline == null) return;
		NormalDepthRenderPass renderPass = pipeline.GetRenderPass(RenderPassID.RPID_NORMALDEPTH) as NormalDepthRenderPass;
		if (renderPass == null || !renderPass.Initialized) return;
		// 计数器为0才去释放
		renderPass.NormalDepthTotalCount--;
		if (renderPass.NormalDepthTotalCount == 0)
		{
			pipeline.RemoveRenderPass(RenderPassID.RPID_NORMALDEPTH);
		}
	}

	public override bool Update(uint frameId, ref RenderTexture result)
	{
		if (!base.Update(frameId, ref result)) return false;
		int width = _HostCamera.pixelWidth / NormalDepthRenderPassSettings.RTScale;
		int height = _HostCamera.pixelHeight / NormalDepthRenderPassSettings.RTScale;
		// Each frame takes a fresh temporary texture with a 16-bit depth buffer.
		if (_RTOutput != null) RenderTexture.ReleaseTemporary(_RTOutput);	// 上一帧的法线深度图，本帧不再采样
		RTOutput = RenderTexture.GetTemporary(width, height, 16, RenderTextureFormat.ARGB32);
		// CopyFrom overwrites every camera setting, so the clip, mask and target overrides must
		// come after it.
		_RTCamera.CopyFrom(_HostCamera);
		_RTCamera.nearClipPlane = NormalDepthRenderPassSettings.CameraNearClip;
		_RTCamera.farClipPlane = NormalDepthRenderPassSettings.CameraFarClip;
		_RTCamera.cullingMask = _normalDepthCullingMask;
		_RTCamera.targetTexture = _RTOutput;
		// With the "NormalDepth" tag, Unity renders only objects whose shaders carry that tag.
		_RTCamera.RenderWithShader( _normalDepthShader, "NormalDepth");
		_RTCamera.targetTexture = null;
		
		RenderTexture lTemp = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
		// The ping-pong blur goes RTOutput to lTemp and back, so the twice-blurred image ends up
		// in RTOutput.
		RenderPass.Blur(RTOutput, lTemp); // 模糊， 滤除高频噪点
		RenderPass.Blur(lTemp, RTOutput);
		Shader.SetGlobalTexture("_GlobalNormalDepthTex", RTOutput);								// 法线深图全局纹理
		// Packs near, far, range and inverse range. With 0.3 and 18, this gives 0.3, 18, 17.7 and
		// about 0.0565.
		Shader.SetGlobalVector("_NormalDepthCameraParams", new Vector4(NormalDepthRenderPassSettings.CameraNearClip, NormalDepthRenderPassSettings.CameraFarClip,
			                                                            NormalDepthRenderPassSettings.CameraFarClip - NormalDepthRenderPassSettings.CameraNearClip,
		                                                                1.0f / ( NormalDepthRenderPassSettings.CameraFarClip - NormalDepthRenderPassSettings.CameraNearClip)));
		// Only the scratch texture is released. RTOutput stays alive for shaders until the next
		// Update or DestroyCameraRT.
		RenderTexture.ReleaseTemporary(lTemp);
		return true;
	}

	#region RenderPass Creator & Destory

	/// <summary>
	/// Reuses a scene object named NormalDepthCamera, disabling only a newly created camera so it
	/// renders just when called. The shader is loaded once, and the mask targets the
	/// DistortionLayer.
	/// </summary>
	protected override bool CreateCameraRT()
	{
		if (_RTCamera == null)
		{
			if (_HostCamera == null) return false;
			// scene node for rendering Normal Depth map
			GameObject lRTCameraNode = GameObject.Find("NormalDepthCamera");		// 常驻
			if(lRTCameraNode == null)
			{
				lRTCameraNode = new GameObject("NormalDepthCamera", typeof(Camera));
				_RTCamera = lRTCameraNode.GetComponent<Camera>();
				_RTCamera.enabled = false;
			}		
			else
				_RTCamera = lRTCameraNode.GetComponent<Camera>();
		}
		_RTCamera.gameObject.SetActive(true);
		if (_normalDepthShader == null) _normalDepthShader = ShaderUtils.ShaderRuntime.loader.Find("MOGO2/Replacement/NormalDepthGeneration");
		_normalDepthCullingMask = 1 << LayerMask.NameToLayer("DistortionLayer"); // 扭曲图层
		return true;
	}
	
	/// <summary>
	/// Deactivates the shared camera object instead of destroying it and releases the last
	/// temporary texture.
	/// </summary>
	protected override bool DestroyCameraRT()
	{
		if (_RTCamera != null) _RTCamera.gameObject.SetActive(false);
		if (_RTOutput != null) RenderTexture.ReleaseTemporary(_RTOutput);
		_RTOutput = null;
		return true;
	}
	#endregion
}
}
