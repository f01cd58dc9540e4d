/*
 * A sealed MonoBehaviour that stops every coroutine it runs when destroyed.
 */
using UnityEngine;


public sealed class CoroutineCore : MonoBehaviour
{
    public CoroutineCore()
    {
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
