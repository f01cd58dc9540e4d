/*
 * Pushes particle effects along the camera's view axis. It does this either through a _ZOffset
 * value on each child particle renderer's material, or by moving this transform in camera space
 * every frame.
 */
using UnityEngine;

public class ParticleZOffset : MonoBehaviour
{

	public bool UseShaderZOffset = false;

	public bool Dynamic=false;

	[SerializeField]
	public float ZOffset = 0;
	Camera CameraMain;
	Transform tm;
	ParticleSystem[] pss;
	/// <summary>
	/// Marks that no origin has been captured yet; the first position seen replaces it.
	/// </summary>
	Vector3 org_pos = new Vector3(-100000, -100000, -100000);

	// Use this for initialization
	void OnEnable()
	{
		SetZOffset();
	}

	void SetZOffset()
	{
		if (UseShaderZOffset)
		{
			if (null == pss)
			{
				pss = this.gameObject.GetComponentsInChildren<ParticleSystem>();
			}
			if (null == pss) return;
			for (int i = 0; i < pss.Length; ++i)
			{
				// .material gives each renderer its own instance; in this mode the value is set
				// again on every Update.
				pss[i].GetComponent<Renderer>().material.SetFloat("_ZOffset", ZOffset);
			}
		}
	}

	void Update()
	{
		if (UseShaderZOffset)
		{
			SetZOffset();
		}
		else
		{
			if (CameraMain == null)
			{
				CameraMain = Camera.main;
				if (CameraMain == null)
				{
					GameObject cameraObject = GameObject.Find("Main Camera");
					if (cameraObject != null)
					{
						CameraMain = cameraObject.GetComponent<Camera>();
					}
				}
				if (CameraMain == null)
				{
					Debug.LogError("Can't find the Camera Object");
					return;
				}
			}
			if (tm == null)
			{
				tm = gameObject.transform;
			}

			if (Dynamic == false)
			{
				// Static mode works from the captured origin, so the offset is applied once and
				// does not add up, and any move made elsewhere is overwritten.
				if (org_pos.Equals(new Vector3(-100000, -100000, -100000)))
				{
					org_pos = tm.position;
				}
				Vector3 p = CameraMain.worldToCameraMatrix.MultiplyPoint(org_pos);
				// The camera looks down -z in camera space, so a positive ZOffset moves the object
				// toward the camera.
				p.z = p.z + ZOffset;
				tm.position = CameraMain.cameraToWorldMatrix.MultiplyPoint(p);
			}
			else
			{
				// Dynamic mode offsets the current position, so the shift adds ZOffset again every
				// frame.
				Vector3 p = CameraMain.worldToCameraMatrix.MultiplyPoint(tm.position);
				p.z = p.z + ZOffset;
				tm.position = CameraMain.cameraToWorldMatrix.MultiplyPoint(p);
			}
		}
	}
}
