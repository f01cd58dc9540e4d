/*
 * Camera image effect, also active in edit mode, that radially blurs the rendered image around a
 * focus point. OnEnable loads the shader and builds the material, and it disables the component if
 * the device or shader is unsupported. OnRenderImage sets the shader parameters and blits source
 * to destination. OnDestroy destroys the material.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("Image Effects/RadialBlur_MOGO2")]
public class MOGO2_RadialBlur : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// Blur radius in pixels. It is converted to UV units when rendering.
	/// </summary>
	[Range(0.00f, 20.0f)]
	public float BlurRadiusX = 5.0f;

	[Range(0.00f, 20.0f)]
	public float BlurRadiusY = 5.0f;

	/// <summary>
	/// The focus point is passed to _FocusPosition without change.
	/// </summary>
	[Range(0.00f, 1.0f)]
	public float FocusPositionX = 0.5f;
	
	[Range(0.00f, 1.0f)]
	public float FocusPositionY = 0.5f;

	private Shader radialBlurShader;
	private Material apply = null;

	#endregion

	#region Unity events
	
	void Start()
	{
	}
	
	#endregion

	void FindShaders()
	{
		// The shader is looked up only while none is held.
		if (!radialBlurShader) radialBlurShader = ShaderUtils.ShaderRuntime.loader.Find ("Hidden/RadialBlur"); 
	}

	void CreateMaterials()
	{
		if (!apply)
		{
			apply = new Material(radialBlurShader);
			apply.hideFlags = HideFlags.DontSave;
		}
	}

	bool Supported()
	{
		return SystemInfo.supportsImageEffects && SystemInfo.supportsRenderTextures && radialBlurShader.isSupported;
	}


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
		FindShaders();
		if (!CheckSupport()) return;
		CreateMaterials();
	}
	
	void OnDestroy()
	{
		if (apply)
		{
			DestroyImmediate(apply);
			apply = null;
		}
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination ) 
	{
			// Dividing by the source size turns pixels into UV units. For example, 5 pixels on a
			// 1920-wide image gives about 0.0026.
			apply.SetVector ("_BlurRadius4", new Vector4 (BlurRadiusX * 1.0f / source.width, BlurRadiusY * 1.0f / source.height, 0.0f, 0.0f));
			apply.SetVector ("_FocusPosition", new Vector4 (FocusPositionX, FocusPositionY, 0.0f, 0.0f));
			Graphics.Blit (source, destination, apply );
	}
}
