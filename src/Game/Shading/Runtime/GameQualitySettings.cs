/*
 * Static quality presets. SetQuality applies global QualitySettings once on its first call, then
 * copies the chosen preset into the public feature flags and pushes the shader LOD limit and
 * shadow distance into Unity. The flags keep the chosen preset for any code that reads this class.
 */
using UnityEngine;




namespace Game.Shading.Runtime
{
	public static class GameQualitySettings
	{

		#region defines

		public enum QUALITYLEVEL
		{
			#region enum

			/// <summary>
			/// pc
			/// </summary>
			QL_ULTRA,
			QL_HIGH,
			/// <summary>
			/// mobile high
			/// </summary>
			QL_MEDIUM,
			/// <summary>
			/// mobile low
			/// </summary>
			QL_LOW,

			#endregion
		}

		public static QUALITYLEVEL Quality;
		public static int shaderLod = 300;
		public static bool bHasPostEffect = true;
		public static bool bHasBloom = true;
		public static bool bHasDof = true;
		public static int iColorGradingQuality;
		public static bool bHasRadialBlur = true;
		public static bool bHasScreenDistortion = true;
		public static bool bShadow = true;
		public static bool bHasDistortEffect = true;

		#endregion
        
		#region function
		/// <summary>
		/// The first call always applies its level, even QL_ULTRA, which is the enum's default
		/// value; later calls with the current level return early. E.g. QL_MEDIUM sets LOD 200 and,
		/// with bShadow false, shadow distance 0.
		/// </summary>
		public static void SetQuality(QUALITYLEVEL lvl)
		{
			bool first = !bInitialized;
			OnInitialize();

			if (Quality == lvl && !first)
				return;

			Quality = lvl;

			switch (lvl)
			{
				case QUALITYLEVEL.QL_ULTRA:
					OnQualitySetUltra();
					break;
				case QUALITYLEVEL.QL_HIGH:
					OnQualitySetHigh();
					break;
				case QUALITYLEVEL.QL_MEDIUM:
					OnQualitySetMedium();
					break;
				case QUALITYLEVEL.QL_LOW:
					OnQualitySetLow();
					break;
			}

			Shader.globalMaximumLOD = shaderLod;
			QualitySettings.shadowDistance = bShadow ? 8 : 0;
		}
        
		static void OnQualitySetUltra()
		{
			shaderLod = 300;
			bHasPostEffect = true;
			bHasBloom = true;
			bHasDof = true;
			iColorGradingQuality = 0;
			bHasRadialBlur = true;
			bHasScreenDistortion = true;
			bShadow = true;
			bHasDistortEffect = true;
		}

		static void OnQualitySetHigh()
		{
			shaderLod = 250;
			bHasPostEffect = true;
			bHasBloom = true;
			bHasDof = true;
			iColorGradingQuality = 0;
			bHasRadialBlur = true;
			bHasScreenDistortion = true;
			bShadow = true;
			bHasDistortEffect = false;
		}

		static void OnQualitySetMedium()
		{
			shaderLod = 200;
			bHasPostEffect = true;
			bHasBloom = true;
			bHasDof = false;
			iColorGradingQuality = 1;
			bHasRadialBlur = true;
			bHasScreenDistortion = false;
			bShadow = false;
			bHasDistortEffect = false;
		}

		static void OnQualitySetLow()
		{
			shaderLod = 150;
			bHasPostEffect = false;
			bHasBloom = false;
			bHasDof = false;
			iColorGradingQuality = 1;
			bHasRadialBlur = false;
			bHasScreenDistortion = false;
			bShadow = false;
			bHasDistortEffect = false;
		}

		/// <summary>
		/// Static, so the one-time setup runs once for the life of the app.
		/// </summary>
		static bool bInitialized = false;
		private static void OnInitialize()
		{
			if (bInitialized)
				return;

			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
			QualitySettings.pixelLightCount = 0;
			QualitySettings.antiAliasing = 0;
			QualitySettings.shadowCascades = 0;
			QualitySettings.shadowProjection = ShadowProjection.StableFit;
			// SetQuality sets shadowDistance again right after this, to 8 or 0, so this 20 is
			// replaced.
			QualitySettings.shadowDistance = 20;

			bInitialized = true;
		}
		#endregion
	}
}
