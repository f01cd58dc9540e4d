/*
 * Renders objects on the DistortionLayer through a helper camera and exposes the scene image to
 * their shaders as _DistortionTexture, sharing one pass per camera pipeline with a use counter.
 * Each successful EnableDistortionRenderPassFor also enables the render-to-texture (RTT) pass and
 * its DistortionLayer culling, and each counted Disable call releases that RTT use again. Update
 * finds the RTT pass once and then branches on DistortionRenderPassSettings.UseVersion. Version 0
 * reads the RTT output and renders the distortion objects into a private full-size texture that
 * becomes the result. Version 1 reads a quarter-size copy and draws onto the RTT output itself.
 * CreateCameraRT and DestroyCameraRT set up and tear down the helper camera and, in version 0, a
 * full-screen background quad.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
public static class DistortionRenderPassSettings
{
	public static int AllowDistortionTotalCount = 0;
	public static bool Enable = true;
	// 第一卡顿原因是场景PS.Position有问题产生裁剪， 
	// 第二卡顿原因是Distort图片太大，增加采样带宽
	public static int UseVersion = 0;
}
	
public class DistortionRenderPass : RenderPass
{
	/// <summary>
	/// Counts Enable calls not yet matched by Disable calls. The pass leaves the pipeline only when
	/// this counter returns to zero.
	/// </summary>
	public int _DistortionTotalCount = 0;
	private int _distortionCullingMask = 0;
	/// <summary>
	/// Found lazily in Update through the host camera's pipeline, then kept for later frames.
	/// </summary>
	private RenderToTextureRenderPass _rttRenderPass = null;
	/// <summary>
	/// Full-screen background object on the DistortionLayer. It is created only when UseVersion is
	/// 0.
	/// </summary>
	private GameObject _distortGO = null;
	
	/// <summary>
	/// Returns false when the global switch is off, the camera or pipeline is missing, or the RTT
	/// pass cannot be enabled or found. Otherwise it registers this pass and adds one to its
	/// counter.
	/// </summary>
	public static bool EnableDistortionRenderPassFor(Camera camera)
	{
		if (!DistortionRenderPassSettings.Enable) return false;
		if (null == camera) return false;
		RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(camera);
		if (pipeline == null) return false;
		if (!RenderToTextureRenderPass.EnableRTTRenderPassFor(camera)) 
			return false;
		RenderToTextureRenderPass rttRenderPass = pipeline.GetRenderPass(RenderPassID.RPID_RTT) as RenderToTextureRenderPass;
		if (rttRenderPass == null) return false;
		// Runs on every successful call. It is undone only once the counter drops back to zero in
		// the Disable method.
		rttRenderPass.EnableCullingLayer("DistortionLayer");
		DistortionRenderPass renderPass = pipeline.GetRenderPass(RenderPassID.RPID_DISTORTION) as DistortionRenderPass;
		if (renderPass == null) renderPass = new DistortionRenderPass();
		// Runs for both a new and an existing pass; the increment after it records one more user.
		pipeline.AddRenderPass(RenderPassID.RPID_DISTORTION, renderPass);
		renderPass._DistortionTotalCount++;
		return true;
	}

	/// <summary>
	/// Mirrors the enable method. For example, after two Enable calls the counter is 2: the first
	/// Disable leaves the pass registered at 1, and the second removes it and turns off the RTT
	/// culling layer.
	/// </summary>
	public static void DisableDistortionRenderPassFor(Camera camera)
	{
		if (!DistortionRenderPassSettings.Enable) return;
		if (null == camera) return;
		RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(camera);
		if (pipeline == null) return;
		DistortionRenderPass renderPass = pipeline.GetRenderPass(RenderPassID.RPID_DISTORTION) as DistortionRenderPass;
		// A missing or uninitialized pass returns here before the decrement, so the RTT pass is
		// not disabled on this path.
		if (renderPass == null || !renderPass.Initialized) return;
		// 计数器为0才去释放
		renderPass._DistortionTotalCount--;
		if (renderPass._DistortionTotalCount == 0)
		{
			pipeline.RemoveRenderPass(RenderPassID.RPID_DISTORTION);
			RenderToTextureRenderPass rttRenderPass = pipeline.GetRenderPass(RenderPassID.RPID_RTT) as RenderToTextureRenderPass;
			if (rttRenderPass != null) rttRenderPass.DisableCullingLayer("DistortionLayer");
		}
		// Runs for each counted Disable call, not only at zero, to balance the
		// EnableRTTRenderPassFor made by each Enable call.
		RenderToTextureRenderPass.DisableRTTRenderPassFor(camera);  
	}

	/// <summary>
	/// Returns false if the base update fails or no RTT pass exists. When UseVersion is neither 0
	/// nor 1 it still returns true but leaves result unchanged.
	/// </summary>
	public override bool Update(uint frameId, ref RenderTexture result)
	{
		if (!base.Update(frameId, ref result)) return false;
		if (_rttRenderPass == null)
		{
			RenderPassPipeline pipeline = RenderPassPipelineManager.GetPipeline(_HostCamera);
			if (pipeline == null) 
				return false;
			_rttRenderPass = pipeline.GetRenderPass(RenderPassID.RPID_RTT) as RenderToTextureRenderPass;
		}
		if (_rttRenderPass == null) 
			return false;

		if (DistortionRenderPassSettings.UseVersion == 0)
			Version0(frameId, ref result);
		else if (DistortionRenderPassSettings.UseVersion == 1)
			Version1(ref result);
		return true;
	}

	/// <summary>
	/// The output is rebuilt whenever the RTT output size changes. For example, going from 1280x720
	/// to 1920x1080 destroys the old texture and creates a 1920x1080 one in the RTT format, with no
	/// depth buffer.
	/// </summary>
	void Version0(uint frameId, ref RenderTexture result)
	{
		// 创建或者重置输出缓冲
		if (_RTOutput == null || 
		    _RTOutput.width != _rttRenderPass.RTOutput.width ||
		    _RTOutput.height != _rttRenderPass.RTOutput.height)
		{
			if (_RTOutput != null) GameObject.DestroyImmediate(_RTOutput);
			int lWidth = _rttRenderPass.RTOutput.width ;
			int lHeight = _rttRenderPass.RTOutput.height ;
			_RTOutput = new RenderTexture(lWidth, lHeight, 0, _rttRenderPass.RTOutput.format);
			_RTOutput.filterMode = FilterMode.Point; // 变形需要不能过率波

		}
		// 设置扭曲输入纹理
		Shader.SetGlobalTexture("_DistortionTexture", 
		                        _rttRenderPass._DoubleRT ? ((frameId % 2 == 0) ? _rttRenderPass._RTOutput_Other : _rttRenderPass.RTOutput) : _rttRenderPass.RTOutput);
		// With double RT on, _DistortionTexture above comes from _RTOutput_Other on even frames
		// and from RTOutput on odd frames. The helper camera copies the host pose so distortion
		// objects line up with the scene.
		_RTCamera.transform.position = _HostCamera.transform.position;
		_RTCamera.transform.rotation = _HostCamera.transform.rotation;
		_RTCamera.targetTexture = _RTOutput;
		_RTCamera.Render ();
		// The pipeline receives the private texture, not the RTT output.
		result = _RTOutput;
	}

	/// <summary>
	/// Keeps no full-size texture of its own. Distortion objects draw straight onto the RTT output,
	/// after DistortDownScale has copied that output for sampling.
	/// </summary>
	void Version1(ref RenderTexture result)
	{
		DistortDownScale();
		_RTCamera.transform.position = _HostCamera.transform.position;
		_RTCamera.transform.rotation = _HostCamera.transform.rotation;
		// The target is assigned only while the camera has none, so a target already set stays in
		// place.
		if(_RTCamera.targetTexture == null)
			_RTCamera.targetTexture = _rttRenderPass.RTOutput;
		// Tells Unity that rendering into this texture without clearing or discarding it first is
		// intended.
		_rttRenderPass.RTOutput.MarkRestoreExpected();
		_RTCamera.Render ();
		result = _rttRenderPass.RTOutput;
	}	

	/// <summary>
	/// Makes a quarter-size copy using integer division. For example, 1920x1080 becomes 480x270,
	/// and a width of 1022 becomes 255.
	/// </summary>
	void DistortDownScale()
	{
		int lWidth = _rttRenderPass.RTOutput.width / 4;
		int lHeight = _rttRenderPass.RTOutput.height / 4;
		if (_RTOutput != null) RenderTexture.ReleaseTemporary(_RTOutput);	// 上一帧的纹理，本帧不再采样
		_RTOutput = RenderTexture.GetTemporary(lWidth, lHeight, 0, _rttRenderPass.RTOutput.format);
		_RTOutput.filterMode = FilterMode.Bilinear;  // 下采样消除锯齿，用不用对不一样
		const int lShadeIndex = 0;
		// Copies with pass 0 of the shared blit material, then the copy is published as
		// _DistortionTexture.
		Graphics.Blit(_rttRenderPass.RTOutput, _RTOutput, RenderPass.g_BlitMaterial, lShadeIndex);
		Shader.SetGlobalTexture("_DistortionTexture", _RTOutput);	// 设置扭曲输入纹理		
	}

	#region RenderPass Creator & Destory

	/// <summary>
	/// Reuses a scene object named DistortCamera if one exists. Only a newly created camera gets
	/// the culling mask, clear flags and the host's clip planes. Returns false only when a camera
	/// is needed and the host is missing.
	/// </summary>
	protected override bool CreateCameraRT()
	{
		_distortionCullingMask = 1 << LayerMask.NameToLayer("DistortionLayer"); // 扭曲图层
		if (_RTCamera == null)
		{
			if (_HostCamera == null) return false;
			// scene node for rendering distortion map
			GameObject renderGO = GameObject.Find("DistortCamera");		// 常驻
			if (renderGO == null)
			{
				renderGO = new GameObject("DistortCamera", typeof(Camera));
				_RTCamera = renderGO.GetComponent<Camera>();
				// The camera stays disabled, so it draws only when Update calls Render.
				_RTCamera.enabled = false;
				// create new camera only render distortion
				_RTCamera.cullingMask = _distortionCullingMask;
				// Nothing is cleared, so distortion objects draw over whatever the target already
				// holds.
				_RTCamera.clearFlags = CameraClearFlags.Nothing;
				_RTCamera.nearClipPlane = _HostCamera.nearClipPlane;
				_RTCamera.farClipPlane = _HostCamera.farClipPlane;
			}		
			else
				_RTCamera = renderGO.GetComponent<Camera>();
		}
		_RTCamera.gameObject.SetActive(true);
		if (DistortionRenderPassSettings.UseVersion == 0 && _distortGO == null)
		{
			_distortGO = GameObject.Find("DistortionBg");		// 常驻
			if (_distortGO == null)
			{
				// 全屏幕背景
				_distortGO = new GameObject("DistortionBg") ;
				_distortGO.hideFlags = HideFlags.DontSave;
				_distortGO.layer = LayerMask.NameToLayer("DistortionLayer");
				// The bounds are made enormous so the quad is never frustum culled.
				Mesh lMesh = PostProcessEffect.CreateScreenMesh(2, 2);
				lMesh.bounds = new Bounds(Vector3.zero, Vector3.one * float.MaxValue);
				MeshFilter lFilter = _distortGO.AddComponent<MeshFilter>() ;
				if (lFilter != null) lFilter.sharedMesh = lMesh;
				MeshRenderer lRenderer = _distortGO.AddComponent<MeshRenderer>();
				if (lRenderer != null) lRenderer.sharedMaterial = new Material(ShaderUtils.ShaderRuntime.loader.Find("MOGO2/Misc/DistortionBackGround"));
			}
		}
		return true;
	}
	
	/// <summary>
	/// Only deactivates the shared camera object, so the next CreateCameraRT can find it again by
	/// name. The background's mesh and material are destroyed along with it.
	/// </summary>
	protected override bool DestroyCameraRT()
	{
		if (_RTCamera != null) _RTCamera.gameObject.SetActive(false);
		if (_distortGO != null)
		{
			GameObject.DestroyImmediate(_distortGO.GetComponent<MeshFilter>().sharedMesh);
			GameObject.DestroyImmediate(_distortGO.GetComponent<MeshRenderer>().sharedMaterial);
			GameObject.DestroyImmediate(_distortGO);
		}
		if(_RTOutput != null)
		{
			// Picks the release call from the current UseVersion: GetTemporary was used in version
			// 1 and new RenderTexture in version 0.
			if (DistortionRenderPassSettings.UseVersion == 1) RenderTexture.ReleaseTemporary(_RTOutput);
			else GameObject.DestroyImmediate(_RTOutput);
			_RTOutput = null;
		}
		return true;
	}
	#endregion
}
}
