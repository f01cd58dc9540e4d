/*
 * Hides the object's direct children when it starts or is enabled, and turns them back on after
 * delayTime seconds through Invoke. Disabling the object during the wait cancels the pending call,
 * and the next enable starts the delay over.
 */
using UnityEngine;

namespace Game.Extend.Effect
{
    public class Delay : MonoBehaviour
    {
        public float delayTime = 1f;

        // 是否在延迟处理中
        private bool isInDelayProc = false;

        // Use this for initialization
        void Start()
        {
            // Unity calls OnEnable before Start, and both reach this method on the first
            // activation. The flag stops a second hide and a second Invoke.
            if (!isInDelayProc)
            {
                isInDelayProc = true;
                SetChildsActive(false);
                Invoke("DelayFunc", delayTime);
            }
        }

        /// <summary>
        /// 激活孩子物体
        /// </summary>
        void DelayFunc()
        {
            SetChildsActive(true);
            isInDelayProc = false;
        }

        void OnEnable()
        {
            Start();
        }

        /// <summary>
        /// 如果该脚本失效，取消定时器
        /// </summary>
        void OnDisable()
        {
            if (isInDelayProc)
            {
                // The children stay inactive until the next OnEnable restarts the delay.
                CancelInvoke("DelayFunc");
                isInDelayProc = false;
            }
        }

        /// <summary>
        /// 设置所有孩子物体的激活状态
        /// </summary>
        void SetChildsActive(bool isActive)
        {
            int count = gameObject.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                // Only direct children are toggled; deeper descendants keep their own active
                // flags.
                gameObject.transform.GetChild(i).gameObject.SetActive(isActive);
            }
        }
    }
}
