/*
 * Draw renders a light shaft pass from source to destination, aimed at where LightSource appears
 * on the main camera's screen.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
	/// <summary>
	/// 光束效果：由PostProcessMobileBloomDofColorGrading在Bloom的模糊之后调用Draw
	/// </summary>
	public class MOGO2_LightShaftEffect : MonoBehaviour
	{
		public Transform LightSource;
		public Color LightShaftColor = Color.white;
		public float Intensity = 1.0f;
		public float BlurRadius = 0.5f;

		private Material _material;

		public void Draw(RenderTexture source, RenderTexture destination)
		{
			// The material is created on the first Draw and freed in OnDestroy; DontSave keeps it
			// out of saved scenes.
			if (_material == null)
			{
				_material = new Material(ShaderUtils.ShaderRuntime.loader.Find("MOGO2/PostProcess/LightShaft"));
				_material.hideFlags = HideFlags.DontSave;
			}

			// 光源在屏幕上的位置，没有光源时在屏幕中心
			Vector3 lightPos = new Vector3(0.5f, 0.5f, 0.0f);
			Camera cam = Camera.main;
			if (LightSource != null && cam != null)
			{
				Vector3 screenPos = cam.WorldToScreenPoint(LightSource.position);
				// Screen pixels become 0–1 fractions: pixel x 480 on a 960-wide camera gives 0.5.
				lightPos = new Vector3(screenPos.x / cam.pixelWidth, screenPos.y / cam.pixelHeight, screenPos.z);
			}

			// Screen x and y, blur radius and intensity share one vector; the depth z is not sent.
			_material.SetVector("_LightShaftParams", new Vector4(lightPos.x, lightPos.y, BlurRadius, Intensity));
			_material.SetColor("_LightShaftColor", LightShaftColor);
			Graphics.Blit(source, destination, _material, 0);
		}

		void OnDestroy()
		{
			if (_material != null)
			{
				DestroyImmediate(_material);
				_material = null;
			}
		}
	}
}
