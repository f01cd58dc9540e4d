/*
 * Draws a texture through a given distortion material onto a screen-covering grid mesh built in
 * Update, so Draw does nothing before the first Update.
 */
using UnityEngine;


namespace Game.Shading.Runtime
{
	public static class ScreenDistortionEffectSettings
	{
		public static bool enableScreenDistortionEffect = false;
	}
	
	public class MOGO2_ScreenDistortionEffect : MonoBehaviour
	{
		public float amount = 1.0f;
		public float speed = 1.0f;
		public float density = 20f;
		public int VerticesCountX = 9;
		private Mesh mesh;
		private int _vertCountX = 0;
		private int _vertCountY = 0;

		
		public void Draw(Texture source, RenderTexture dest, Material mat, int pass)
		{
			if (mesh == null) return;
			RenderTexture.active = dest;
			mat.SetTexture("_MainTex", source);
			mat.SetVector ("_DistortParam", new Vector4 (amount, speed, density, 0.0f));
			PostProcessEffect.DrawScreenMesh(mesh, mat, pass);
		}

		void Update()
		{
			createMesh ();

		}

		void OnDestroy()
		{
			if (mesh != null) GameObject.DestroyImmediate(mesh);
		}


		void createMesh()
		{
			// Only a change of VerticesCountX rebuilds the mesh; a resized screen keeps the old
			// grid.
			if (_vertCountX == VerticesCountX)
				return;
			if (mesh != null)
			{
				GameObject.DestroyImmediate(mesh);
			}

			Debug.Log ("createMesh");
			_vertCountX = VerticesCountX;
			// Cells are square and sized from the width: a 1280x720 screen with 9 columns gives
			// 160-pixel cells and (int)(720/160)+1 = 5 rows.
			float gridSize = (float)Screen.width / (_vertCountX - 1);
			_vertCountY = (int)(Screen.height / gridSize) + 1;
			mesh = PostProcessEffect.CreateScreenMesh(_vertCountX, _vertCountY);
			mesh.name = "ScreenDistortMesh";
		}

	}
}
