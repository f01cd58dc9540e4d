/*
 * Sweeps the shared material's _Offset from _StartOffset across one unit, waiting _Interval
 * seconds between sweeps. When _IsLimit is set, it stops after _LimitCount sweeps.
 */
using UnityEngine;

public class LogoFlash : MonoBehaviour
{
	/// <summary>
	/// 是否有次数限制
	/// </summary>
	public bool _IsLimit;
	/// <summary>
	/// 次数
	/// </summary>
	public int _LimitCount = 5;
	/// <summary>
	/// 闪光速度
	/// </summary>
	public float _Speed = 0.5f;
	/// <summary>
	/// 两次闪光的间隔时间
	/// </summary>
	public float _Interval;
	/// <summary>
	/// 起始Offset
	/// </summary>
	public float _StartOffset;

	private float _Offset;
	private float _Wait;

	void Update()
	{
		if (_IsLimit && _LimitCount < 1)
		{
			// After the last sweep _Offset is 0, so the material stays at _StartOffset.
			GetComponent<Renderer>().sharedMaterial.SetFloat("_Offset", (_StartOffset + _Offset));
			return;
		}
		
		if (_Wait > 0)
		{
			_Wait -= Time.deltaTime;
		}
		else
		{
			_Offset += _Speed * Time.deltaTime;
			// At speed 0.5 a sweep ends after 2 seconds; a negative speed sweeps toward -1
			// instead.
			if (_Offset > 1f || _Offset < -1f)
			{
				_Offset = 0;
				_Wait = _Interval;
				if (_IsLimit)
				{
					_LimitCount--;
				}
			}
		}
		
		GetComponent<Renderer>().sharedMaterial.SetFloat("_Offset", (_StartOffset + _Offset));
	}
}
