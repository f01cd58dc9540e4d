/*
 * Color-grading post effect that draws a full-screen quad from _RTInput into _RTOutput. Below
 * quality level 1 it uses pass 0 with a color lookup chart; from level 1 up it uses pass 1 with
 * three color-matrix rows.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
	public class PostProcessColorGrading : PostProcessEffect
	{
		/// <summary>
		/// The ColorChart property reads and writes this same field, and its setter assigns only
		/// when the value differs.
		/// </summary>
		public Texture2D colorChart2D;
		// 颜色矩阵
		public Vector4 ColorMatrix0 = new Vector4(1, 0, 0, 0);
		public Vector4 ColorMatrix1 = new Vector4(0, 1, 0, 0);
		public Vector4 ColorMatrix2 = new Vector4(0, 0, 1, 0);

		// 设置ColorChart贴图
		public Texture2D ColorChart
		{
			set
			{
				if (colorChart2D != value)
				{ 
					colorChart2D = value;
				}
			}
			get
			{
				return colorChart2D;
			}
		}

		// 创建外部资源
		protected override bool CreateResources()
		{
			// 外挂资源：颜色分级Shader
			if (!base.CreateResources()) return false;
			// The shader is looked up once; the material is created once and marked DontSave.
			if (!_ApplyShader) _ApplyShader = ShaderUtils.ShaderRuntime.loader.Find("MOGO2/PostProcess/MOGO2_ColorGrading");
			if (!IsShaderSupported()) return false;
			if (!_ApplyMateral)
			{
				_ApplyMateral = new Material(_ApplyShader);
				_ApplyMateral.hideFlags = HideFlags.DontSave;
			}
			return true;
		}

		// 执行后期效果
		public override bool Draw()
		{
			if (!base.Draw()) return false;
			RenderTexture.active = _RTOutput;
			_ApplyMateral.SetTexture("_MainTex", _RTInput);

			// Texture-based process
			if(_QualityLevel < 1)
			{
				_ApplyMateral.SetTexture ("_ClutTex", colorChart2D);	// 查找表
				// LUT: 32x32x32
				// Texture2D: 1024x32
				float cUnitNum = colorChart2D.height; // 32
				// For a chart 32 pixels high: scale 31/32 = 0.96875, half texel 1/64 = 0.015625,
				// unit count 32, and inverse 1/32 = 0.03125.
				float cUnitNum_1 = (cUnitNum - 1.0f) / cUnitNum;
				float cHalfUnit = 0.5f / cUnitNum;
				Vector4 cScaleBias = new Vector4(cUnitNum_1, cHalfUnit, cUnitNum, 1.0f / cUnitNum);  
				_ApplyMateral.SetVector ("_ScaleBias", cScaleBias);
			}

			// Shader-based process
			if(_QualityLevel >= 1) _ApplyMateral.SetVector ("_ColorMatrix0", ColorMatrix0);
			if(_QualityLevel >= 1) _ApplyMateral.SetVector ("_ColorMatrix1", ColorMatrix1);
			if(_QualityLevel >= 1) _ApplyMateral.SetVector ("_ColorMatrix2", ColorMatrix2);


			// Pass 0 is the lookup path and pass 1 the matrix path, matching the quality checks
			// above.
			_ApplyMateral.SetPass (_QualityLevel < 1 ? 0 : 1);
			// An orthographic projection makes the quad cover the target. The matrix is restored
			// afterward and the active target is cleared.
			GL.PushMatrix();
			GL.LoadOrtho();
			PostProcessEffect.DrawQuad();
			GL.PopMatrix();
			RenderTexture.active = null;
			return true;
		}
		
	}
}
