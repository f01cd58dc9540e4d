/*
 * Grows a branch effect by raising a 0..1 visible range at m_growSpeed per second and passing it
 * to this renderer's own material instance, which OnDestroy frees.
 */
using UnityEngine;

/// <summary>
/// 粒子树效果
/// </summary>
public class GrowingBranch : MonoBehaviour
{

	private float m_visualRange;
	public float m_growSpeed = 0.1f;

	void Start()
	{
		m_visualRange = 0;
	}
	void Update()
	{
		// At speed 0.1 the range reaches 1 after 10 seconds, which gives _AlphaReduce 0 and
		// _RangeScale 1.
		m_visualRange += m_growSpeed * Time.deltaTime;
		if (m_visualRange > 1)
			m_visualRange = 1;

		Renderer renderer = GetComponent<Renderer>();
		renderer.material.SetFloat("_AlphaReduce", 1 - m_visualRange);
		renderer.material.SetFloat("_RangeScale", 1 / m_visualRange);
	}
	void OnDestroy()
	{
		Renderer renderer = GetComponent<Renderer>();
		if (renderer != null) Destroy(renderer.material);
	}

}
