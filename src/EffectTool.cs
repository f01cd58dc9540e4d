/*
 * Delays an effect by keeping all direct children inactive from Awake until delayTime seconds have
 * passed, then activating them once. Start activates them at once when delayTime is exactly 0.
 * Otherwise Update counts _timer down and sets flag, so the activation runs only one time.
 */
using UnityEngine;

/// <summary>
/// 使用效果计时器，特效延迟一段时间才被激活。
/// </summary>
public class EffectTool : MonoBehaviour
{
    public float delayTime = 0;

    private float _timer;
    private bool flag;

    private Transform t;

    void Awake()
    {
        int len = this.transform.childCount;
        for (int i = 0; i < len; i++)
        {
            // Only direct children are switched, and their own children follow them in the
            // hierarchy.
            t = this.transform.GetChild(i);
            if (t != null)
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        flag = false;
        _timer = delayTime;
        if (delayTime == 0)
        {
            flag = true;
            int len = this.transform.childCount;
            for (int i = 0; i < len; i++)
            {
                t = this.transform.GetChild(i);
                if (t != null)
                {
                    t.gameObject.SetActive(true);
                }
            }
        }
    }

    void Update()
    {
        if (!flag)
        {
            // A negative delayTime is already at or below zero, so children appear on the first
            // Update rather than in Start.
            _timer -= Time.deltaTime;
            if (_timer <= 0)
            {
                int len = this.transform.childCount;
                for (int i = 0; i < len; i++)
                {
                    t = this.transform.GetChild(i);
                    if (t != null)
                    {
                        t.gameObject.SetActive(true);
                    }
                }
                flag = true;
            }
        }
    }
}
