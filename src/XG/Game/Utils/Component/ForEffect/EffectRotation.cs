/*
 * Rotates the object each frame by rotationValue degrees per second around each axis, in world or
 * local space, while activeTool is set; the default turns once per second around Y.
 */
using UnityEngine;

namespace XG.Game.Utils.Component.ForEffect {

    public class EffectRotation : EffectTool {
        public bool worldSpace = false;
        public Vector3 rotationValue = new Vector3(0f, 360f, 0f);

        /// <summary>
        /// 内置回调函数：每帧更新
        /// </summary>
        void Update() {
            if (!this.activeTool) {
                return;
            }
            float dt = Time.deltaTime;

            this.transform.Rotate(dt * rotationValue.x, dt * rotationValue.y, dt * rotationValue.z, 
                this.worldSpace ? Space.World : Space.Self);
        }
    }

}
