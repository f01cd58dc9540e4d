/*
 * Moves the object each frame by translationValue times the frame time, along world or local axes,
 * while activeTool is set, so translationValue is in units per second.
 */
using UnityEngine;

namespace XG.Game.Utils.Component.ForEffect {

    public class EffectMove : EffectTool {
        public bool worldSpace = false;
        public Vector3 translationValue = Vector3.zero;

        /// <summary>
        /// 内置回调函数：每帧更新
        /// </summary>
        void Update() {
            if (!this.activeTool) {
                return;
            }
            float dt = Time.deltaTime;

            this.transform.Translate(this.translationValue * dt, this.worldSpace ? Space.World : Space.Self);
        }
    }

}
