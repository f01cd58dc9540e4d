/*
 * Blurs the frame outward from a focus point. OnEnable loads the Hidden/RadialBlur shader through
 * ShaderRuntime.loader and disables the component when image effects, render textures or the
 * shader are not supported. Otherwise it creates a hidden material; OnRenderImage fills it in and
 * blits with it, and OnDestroy frees it.
 */
using UnityEngine;
using ShaderUtils;

[AddComponentMenu("Image Effects/RadialBlur_MOGO2")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class RadialBlur_MOGO2 : MonoBehaviour {

	/// <summary>
	/// The radii are in pixels; the focus is in 0..1 screen coordinates, with 0.5, 0.5 as the
	/// centre.
	/// </summary>
	[Range(0.0f,20.0f)] public float BlurRadiusX = 5;
	[Range(0.0f,20.0f)] public float BlurRadiusY = 5;
	[Range(0.0f,1.0f)] public float FocusPositionX = 0.5f;
	[Range(0.0f,1.0f)] public float FocusPositionY = 0.5f;

	private Shader radialBlurShader;
	private Material apply;

	void Start () {
		
	}
	
	 void FindShaders () {
        if (!radialBlurShader)
            radialBlurShader = ShaderRuntime.loader.Find("Hidden/RadialBlur");
    }
    
	void CreateMaterials () {
        if (!apply) {
            apply = new Material(radialBlurShader);
            apply.hideFlags = HideFlags.HideAndDontSave;
        }
    }
	
	bool Supported() {
		return SystemInfo.supportsImageEffects && SystemInfo.supportsRenderTextures && radialBlurShader.isSupported;
    }
	bool CheckSupport() {
		if (!Supported()) {
            enabled = false;
            return false;
        }

        return true;
    }
	
	void OnEnable () {
		FindShaders();
		
		if (!CheckSupport())
            return;
			
        CreateMaterials();
	}

	void OnDestroy() {
		if (apply) {
            DestroyImmediate(apply);
            apply = null;
        }
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
    {

        // Pixels are turned into UV units: a radius of 5 on a source 1920 pixels wide gives about
        // 0.0026.
        apply.SetVector("_BlurRadius4",new Vector4(BlurRadiusX * 1.0f/source.width, BlurRadiusY * 1.0f /source.height,0,0));
        apply.SetVector("_FocusPosition",new Vector4(FocusPositionX,FocusPositionY,0,0));
        Graphics.Blit(source, destination, apply);
    }
}
