/*
 * Runs coroutines for code that has no MonoBehaviour of its own. A lazily made singleton builds
 * one hidden GameObject on the first StartCorountine call. That object survives scene loads and
 * every later routine starts on its CoroutineCore.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 在不随场景销毁的隐藏对象上运行协程
/// </summary>
public class CoroutineMgr
{
    private static CoroutineMgr _instance;
    private CoroutineCore _core;

    private CoroutineMgr() { }

    public static CoroutineMgr instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CoroutineMgr();
            }
            return _instance;
        }
    }

    public Coroutine StartCorountine(IEnumerator routine)
    {
        if (_core == null)
        {
            GameObject go = new GameObject("CoroutineMgr");
            go.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(go);
            _core = go.AddComponent<CoroutineCore>();
        }
        return _core.StartCoroutine(routine);
    }
}
