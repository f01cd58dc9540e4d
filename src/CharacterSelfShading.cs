/*
 * Holds serialized shading switches and tuning values for a character and has no behaviour of its
 * own; the enum picks the space that flow UVs use, and the Range attributes set the inspector
 * slider limits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CharacterSelfShading : MonoBehaviour
{

	public enum eFLOWUVSPACE
	{
		UVSPACE = 0,
		OBJSPACE = 1,
		SCREENSPACE = 2
	}

	[SerializeField]
	public bool SelfEmissive = false;

	[SerializeField]
	public bool SelfEmissiveFlow = false;

	[SerializeField]
	public bool EnvReflective = false;

	[SerializeField]
	public bool RimLight = false;

	[SerializeField]
	public bool LightProbeSHLight = false;

	[SerializeField]
	public bool Overlay = false;

	[SerializeField]
	public bool AlphaTest = false;

	[SerializeField]
	public bool Dissolve = false;

	[SerializeField]
	public bool Stone = false;

	[SerializeField]
	public eFLOWUVSPACE FlowUVSpace = eFLOWUVSPACE.UVSPACE;

	/// <summary>
	/// StoneBright runs from -1 to 1, StoneContrast from 0 to 3 with 1 as the default, and
	/// StoneGray from 0 to 1.
	/// </summary>
	[Range(0, 10)]
	public float DissolveScale = 0;

	[Range(-1, 1)]
	public float StoneBright = 0;

	[Range(0, 3)]
	public float StoneContrast = 1;

	[Range(0, 1)]
	public float StoneGray = 0;
}
