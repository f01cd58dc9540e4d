/*
 * Flashes a global lightning colour and direction for shaders. The first Update turns on
 * LIGHTNING_ON in the shared material of every MeshRenderer found in the scene. Each Update then
 * samples the intensity curve over time and sets g_lightningColor and g_lightningDir. OnDisable
 * sets both globals to zero and turns the keyword off on the renderers it finds at that time.
 */
using UnityEngine;
using Game.Extend.Effect;

public class Lightning : MonoBehaviour
{
	public AnimationCurve intensity;
	public Color color = Color.white;
	[Range(-1, 1)]
	public float lightningDirX = 0;
	[Range(-1, 1)]
	public float lightningDirY = 1;
	[Range(-1, 1)]
	public float lightningDirZ = 0;
	public float durationScale = 1;
	public float intensityScale = 1;

	/// <summary>
	/// Makes the scene-wide search run only once until OnDisable resets it; renderers created after
	/// that search do not get the keyword.
	/// </summary>
	private bool enableLightningForAll = false;
	void Start()
	{
	}
	void OnEnable()
	{
	}
	void OnDisable()
	{
		Shader.SetGlobalVector("g_lightningColor", new Vector4(0, 0, 0, 0));
		Shader.SetGlobalVector("g_lightningDir", Vector3.zero);
		enableLightningForAll = false;	// the keyword is cleared below: set it again when re-enabled

		MeshRenderer[] meshRenderers = GameObject.FindObjectsOfType<MeshRenderer>();
		if (meshRenderers != null && meshRenderers.Length > 0)
		{
			for (int i = 0; i < meshRenderers.Length; i++)
			{
				if (meshRenderers[i] != null && meshRenderers[i].sharedMaterial != null)
				{
					meshRenderers[i].sharedMaterial.DisableKeyword("LIGHTNING_ON");
				}
			}
		}
	}
	void Update()
	{
		EnableLightningForAll();

		// Time is divided by durationScale: with a scale of 2, at 3 seconds the curve is read at
		// 1.5. Negative results are clamped to 0, so the colour is never negative.
		float curValue = intensity.Evaluate(Time.time / durationScale) * intensityScale;
		curValue = Mathf.Max(0, curValue);

		Vector3 dir = new Vector3(lightningDirX, lightningDirY, lightningDirZ);
		dir.Normalize();

		// Alpha is scaled as well, so the shader receives the whole colour multiplied by the
		// intensity.
		Color col = color * curValue;
		Shader.SetGlobalVector("g_lightningColor", new Vector4(col.r, col.g, col.b, col.a));
		Shader.SetGlobalVector("g_lightningDir", dir);
	}

	private void EnableLightningForAll()
	{
		if (enableLightningForAll)
		{
			return;
		}

		MeshRenderer[] meshRenderers = GameObject.FindObjectsOfType<MeshRenderer>();
		if (meshRenderers != null && meshRenderers.Length > 0)
		{
			for (int i = 0; i < meshRenderers.Length; i++)
			{
				if (meshRenderers[i] != null && meshRenderers[i].sharedMaterial != null)
				{
					// Shared materials are changed, so every object that uses them is affected.
					meshRenderers[i].sharedMaterial.EnableKeyword("LIGHTNING_ON");
				}
			}
		}

		enableLightningForAll = true;
	}
}
