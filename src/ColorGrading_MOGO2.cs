/*
 * Camera image effect that recolours the rendered frame, either through a 2D lookup-texture pass
 * or through a three-row colour-matrix pass. OnEnable finds the shader via ShaderRuntime.loader
 * and disables the component if the platform, the shader or lut fails the check; otherwise it
 * creates the hidden material. OnRenderImage then sets the chosen pass's parameters and blits, and
 * OnDestroy frees the material.
 */
using UnityEngine;
using ShaderUtils;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/ColorGrading_MOGO2")]
public class ColorGrading_MOGO2 : MonoBehaviour {

	/// <summary>
	/// A value of 1 selects the lut pass (pass 0); any other value selects the matrix pass (pass
	/// 1).
	/// </summary>
	public int Quality = 1;
	public Texture2D  lut;
	public Vector4 colorMatrix0 = new Vector4(1,0,0,0);
	public Vector4 colorMatrix1 = new Vector4(0,1,0,0);
	public Vector4 colorMatrix2 = new Vector4(0,0,1,0);
  	/// <summary>
  	/// OnRenderImage reads this copy of Quality; CheckQuality brings it up to date when Quality
  	/// changes.
  	/// </summary>
  	private int quality = 1;
	private Shader colorGradingShader;
	private Material apply;

	void Start () {
		
	}
	
	 void FindShaders () {
        if (!colorGradingShader)
            colorGradingShader = ShaderRuntime.loader.Find("MOGO2/PostProcess/ColorCorrection2DLut");

		ApplyQuality();
    }
    
	void CreateMaterials () {
        if (!apply) {
            apply = new Material(colorGradingShader);
            apply.hideFlags = HideFlags.HideAndDontSave;
        }
    }

	bool Supported() {
		// A lut is required even when the matrix pass will be the one used.
		return SystemInfo.supportsImageEffects && SystemInfo.supportsRenderTextures && colorGradingShader.isSupported && lut != null;
    }
	
	bool CheckSupport() {
		if (!Supported()) {
            enabled = false;
            return false;
        }

        return true;
    }
	
	void CheckQuality() {
        if (Quality == quality)
            return;

        ApplyQuality();
    }

    void ApplyQuality() {
        quality = Quality;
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
	
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		CheckQuality();
		if(quality == 1)
		{
			// Example: a lut 16 pixels high gives scale 15/16 = 0.9375 and offset 0.5/16 =
			// 0.03125, which map colours 0..1 onto texel centres; w carries the cube size.
			float cubeSize = lut.height;
			float scale = (cubeSize-(1))/cubeSize;
			float offset = 0.5f / cubeSize;
		    Vector4 pScaleBias = new Vector4(scale, offset, offset,cubeSize);
		    apply.SetVector("_ScaleBias", pScaleBias);
			apply.SetTexture("_ClutTex",lut);
		}
		else {
			apply.SetVector("_ColorMatrix0", colorMatrix0);
			apply.SetVector("_ColorMatrix1",colorMatrix1);
			apply.SetVector("_ColorMatrix2",colorMatrix2);
		}
		Graphics.Blit (source, destination,apply,quality==1?0:1);
	}
}
