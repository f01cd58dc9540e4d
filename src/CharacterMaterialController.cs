/*
 * Keeps the EMISSIVE_FLOW_ON shader keyword on this object's renderer material in step with the
 * _EmissiveFlow toggle. Start applies it once, and Update applies it again only in the editor,
 * only when the toggle has changed, and only while ShaderRuntime.inGameRuntime is false.
 */
using UnityEngine;
using ShaderUtils;

[ExecuteInEditMode]
public class CharacterMaterialController : MonoBehaviour
{

	public bool _EmissiveFlow = false;
	
	/// <summary>
	/// Holds the last value pushed to the material, so Update can tell when _EmissiveFlow has been
	/// edited.
	/// </summary>
	private bool _IsEmissiveFlow = false;
	
	void Start()
	{
		_IsEmissiveFlow = _EmissiveFlow;
		UpdateMaterial();
	}
	
	void Update()
	{
		if (Application.isEditor)
		{
			if (ShaderRuntime.inGameRuntime)
			{
				return;
			}
			
			if (_IsEmissiveFlow != _EmissiveFlow)
			{
				_IsEmissiveFlow = _EmissiveFlow;
				UpdateMaterial();
			}
		}
	}
	
	private void UpdateMaterial()
	{
		Renderer r = GetComponent<Renderer>();
		if (null == r)
		{
			return;
		}
		if (Application.isEditor)
		{
			if (ShaderRuntime.inGameRuntime)
			{
				if (r.material)
				{
					UpdateKeyWord(r.material);
				}
			}
			else
			{
				// In the editor outside game runtime, the shared material asset is changed, so
				// every renderer using it changes too; in the other cases r.material gives this
				// renderer its own copy.
				if (r.sharedMaterial)
				{
					UpdateKeyWord(r.sharedMaterial);
				}
			}
		}
		else
		{
			if (r.material)
			{
				UpdateKeyWord(r.material);
			}
		}
	}
	
	private void UpdateKeyWord(Material m)
	{
		if (_IsEmissiveFlow)
		{
			m.EnableKeyword("EMISSIVE_FLOW_ON");
		}
		else
		{
			m.DisableKeyword("EMISSIVE_FLOW_ON");
		}
	}
}
