/*
 * Keeps every child inactive until delayTime seconds have passed, then activates them all once.
 * Start shows them at once when the delay is zero or less, and Update counts down while activeTool
 * is set. restart hides the children again and restarts the countdown.
 */
using UnityEngine;

namespace XG.Game.Utils.Component.ForEffect {

    public class EffectDelay : EffectTool {
        // 延时生效时间。(单位：秒)
        public float delayTime = 0.0f;
        private float _timer = 0.0f;
        private bool _done = false;

        // 重启组件逻辑
        public override void restart() {
            this._timer = this.delayTime;
            this.activeTool = true;
            this._done = false;

            setChildActive(false);
        }

        // 停止组件逻辑
        public override void stop() {
            this.activeTool = false;
        }

        // 设置子物体活动状态
        private void setChildActive(bool value) {
            for (int i = 0, count = this.transform.childCount; i < count; i++) {
                Transform child = this.transform.GetChild(i);
                if (child != null) {
                    child.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// 内置回调函数：唤醒物体时
        /// </summary>
        private void Awake() {
            this.setChildActive(false);
        }

        /// <summary>
        /// 内置回调函数：游戏开始后第一次
        /// </summary>
        void Start() {
            this._timer = this.delayTime;
            if (this.delayTime <= 0) {
                setChildActive(true);
                this._done = true;
            }
        }

        /// <summary>
        /// 内置回调函数：每帧更新
        /// </summary>
        void Update() {
            // Once the children are shown, or while stopped, the timer does not advance, so stop
            // pauses the countdown rather than resetting it.
            if (this._done || !this.activeTool) {
                return;
            }
            this._timer -= Time.deltaTime;
            // For example, a delay of 0.25 with frames of 0.1 seconds leaves 0.15, then 0.05, then
            // -0.05, so the children appear on the third update.
            if (this._timer <= 0) {
                setChildActive(true);
                this._done = true;
            }
        }
    }

}
