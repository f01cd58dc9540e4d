/*
 * Every _CheckTime seconds, tests a shrunken copy of the renderer's bounds against the main (or
 * current) camera's frustum and keeps the renderer enabled only while the two intersect.
 */
using UnityEngine;

/// <summary>
/// 不可见物体隐藏，挂到可能移出屏幕范围内的Mesh上
/// </summary>
public class InvisibleHide : MonoBehaviour
{

	/// <summary>
	/// Bounds缩放值
	/// </summary>
	public Vector3 _BoundsScale = new Vector3(0.5f, 0.05f, 0.5f);
	public float _CheckTime = 0.2f;

	/// <summary>
	/// Starts equal to the default _CheckTime; the first check runs once the summed time goes past
	/// it.
	/// </summary>
	private float _PassTime = 0.2f;

	void Update()
	{
		_PassTime += Time.deltaTime;
		if (_PassTime > _CheckTime)
		{
			_PassTime = 0;
			Camera cur = null;
			if (Camera.main != null)
			{
				cur = Camera.main;
			}
			else
			{
				if (Camera.current != null)
				{
					cur = Camera.current;
				}
				else
				{
					return;
				}
			}

			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cur);
			Renderer r = GetComponent<Renderer>();
			// The size is scaled around the same centre, so 10x4x10 becomes 5x0.2x5 with the
			// defaults, and the mesh hides before its full bounds leave the view.
			Vector3 boundsSize = r.bounds.size;
			boundsSize.x *= _BoundsScale.x;
			boundsSize.y *= _BoundsScale.y;
			boundsSize.z *= _BoundsScale.z;
			Bounds bounds = new Bounds(r.bounds.center, boundsSize);
			bool b = GeometryUtility.TestPlanesAABB(planes, bounds);
			if (b != r.enabled)
			{
				r.enabled = b;
			}
		}
	}
}
