/*
 * Delays an effect by keeping all direct children inactive from Awake until delayTime seconds have
 * passed, then activating them once. Start activates them at once when delayTime is exactly 0.
 * Otherwise Update counts _timer down and sets _activated, so the activation runs only one time.
 */
using UnityEngine;

/// <summary>
/// 使用效果计时器，特效延迟一段时间才被激活。
/// </summary>
public class EffectTool : MonoBehaviour
{
    public float delayTime = 0;

    private float _timer;
    private bool _activated;

    private Transform _child;

    void Awake()
    {
        int len = this.transform.childCount;
        for (int i = 0; i < len; i++)
        {
            // Only direct children are switched, and their own children follow them in the
            // hierarchy.
            _child = this.transform.GetChild(i);
            if (_child != null)
            {
                _child.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        _activated = false;
        _timer = delayTime;
        if (delayTime == 0)
        {
            _activated = true;
            int len = this.transform.childCount;
            for (int i = 0; i < len; i++)
            {
                _child = this.transform.GetChild(i);
                if (_child != null)
                {
                    _child.gameObject.SetActive(true);
                }
            }
        }
    }

    void Update()
    {
        if (!_activated)
        {
            // A negative delayTime is already at or below zero, so children appear on the first
            // Update rather than in Start.
            _timer -= Time.deltaTime;
            if (_timer <= 0)
            {
                int len = this.transform.childCount;
                for (int i = 0; i < len; i++)
                {
                    _child = this.transform.GetChild(i);
                    if (_child != null)
                    {
                        _child.gameObject.SetActive(true);
                    }
                }
                _activated = true;
            }
        }
    }
}
