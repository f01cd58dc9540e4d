/*
 * Drives a fog plane that follows the camera and publishes fog settings as global shader values.
 * ResetFog pushes these values to all shaders and shows or hides the renderer. Start runs it once,
 * and in the editor Update runs it every frame so inspector edits show at once. Update then keeps
 * the plane ahead of the camera and gives its material the inverse view-projection matrix.
 */
using UnityEngine;

/// <summary>
/// 天际远处包围盒雾效
/// </summary>
[ExecuteInEditMode]
public class FarFogPlane : MonoBehaviour
{

	public bool fogEnable = true;
	public Vector3 fogSectionNormal = new Vector3(1, 0, 0);
	public float fogSectionDistance = 33.7f;
	public float fogTransition = 12.5f;
	public Color fogColor1 = new Color(0, 0, 1);
	public Color fogColor2 = new Color(1, 0, 0);
	public float fogStart = 10;
	public float fogEnd = 50;
	public float fogIntensity = 1;


	void Start()
	{
		GetComponent<MeshRenderer>().castShadows = false;
		GetComponent<MeshRenderer>().receiveShadows = false;
		ResetFog();
	}

	void Update()
	{
		if (Application.isEditor)
		{
			ResetFog();
		}

		Camera cur = null;
		if (Camera.main == null)
		{
			cur = Camera.current;
		}
		else
		{
			cur = Camera.main;
		}

		if (cur == null)
		{
			return;
		}

		// The camera looks down -z in camera space, so this point lies 20 units in front of the
		// camera.
		transform.position = cur.cameraToWorldMatrix * new Vector4(0f, 0f, -20f, 1f);
		// The inverse of projection times view lets the shader turn clip-space positions back into
		// world space.
		Matrix4x4 vpInverse = cur.projectionMatrix * cur.worldToCameraMatrix;
		vpInverse = vpInverse.inverse;
		GetComponent<Renderer>().sharedMaterial.SetMatrix("_vpInverse", vpInverse);
	}

	public void ResetFog()
	{
		fogSectionNormal.Normalize();
		Shader.SetGlobalVector("g_fogSectionNormal", fogSectionNormal);
		Shader.SetGlobalFloat("g_fogSectionDistance", fogSectionDistance);
		// This is stored as a reciprocal, so 12.5 becomes 0.08.
		Shader.SetGlobalFloat("g_fogTransition", 1 / fogTransition);
		Shader.SetGlobalColor("g_fogColor1", fogColor1);
		Shader.SetGlobalColor("g_fogColor2", fogColor2);
		Shader.SetGlobalFloat("g_fogStart", fogStart);
		if (fogEnable)
		{
			// With the defaults this is 1 / (50 - 10) = 0.025 per unit; when fog is disabled it is
			// 0.
			Shader.SetGlobalFloat("g_fogRange", fogIntensity / (fogEnd - fogStart));
		}
		else
		{
			Shader.SetGlobalFloat("g_fogRange", 0);
		}
		GetComponent<Renderer>().enabled = fogEnable;
	}

}
