/*
 * Scrolls the main texture offset of the renderer's shared material at a set speed per second,
 * starting from the configured start values. Awake disables the component when the renderer, its
 * shared material or its main texture is missing. OnDisable and restart return the offsets to the
 * start values.
 */
using UnityEngine;

namespace XG.Game.Utils.Component.ForEffect {

    public class EffectUV : EffectTool {
        /// <summary>
        /// Because this is the shared material, the offset change shows on every renderer that uses
        /// it.
        /// </summary>
        private Material _mainMaterial;
        
        public float scrollStartX;  // U坐标滚动起始值
        public float scrollStartY;  // V坐标滚动起始值
        public float scrollSpeedX;  // U坐标滚动速度
        public float scrollSpeedY;  // V坐标滚动速度

        private float _scrollX;  // U坐标实时
        private float _scrollY;  // V坐标实时

        // 重启组件逻辑
        public override void restart() {
            this._scrollX = this.scrollStartX;
            this._scrollY = this.scrollStartY;
        }

        void Awake() {
            if (null == this.GetComponent<UnityEngine.Renderer>() ||
                null == this.GetComponent<UnityEngine.Renderer>().sharedMaterial ||
                null == this.GetComponent<UnityEngine.Renderer>().sharedMaterial.mainTexture) {

                this.enabled = false;
            } else {
                this._mainMaterial = this.GetComponent<UnityEngine.Renderer>().sharedMaterial;
            }
            this._scrollX = this.scrollStartX;
            this._scrollY = this.scrollStartY;
        }

        // 物体失效的回调
        void OnDisable() {
            this._scrollX = this.scrollStartX;
            this._scrollY = this.scrollStartY;

            if (null != this._mainMaterial) {
                // Writing the start offset back leaves the material at its initial look while this
                // object is disabled.
                this._mainMaterial.mainTextureOffset = new Vector2(this._scrollX, this._scrollY);
            }
        }

        // 内置回调函数：每帧更新
        void Update() {            
            if (null == this._mainMaterial) {
                this._mainMaterial = this.GetComponent<UnityEngine.Renderer>().sharedMaterial;
            }
            if (null != this._mainMaterial) {
                float dt = Time.deltaTime;

                this._scrollX = this._scrollX + dt * this.scrollSpeedX;
                this._scrollY = this._scrollY + dt * this.scrollSpeedY;

                // Once a value passes 10 in either direction, it is pulled back by 10 to keep it
                // small; for example, 10.3 becomes 0.3 and -10.5 becomes -0.5.
                this._scrollX = Mathf.Abs(this._scrollX) > 10 ? (this._scrollX - 10 * Mathf.Sign(this._scrollX)) : this._scrollX;
                this._scrollY = Mathf.Abs(this._scrollY) > 10 ? (this._scrollY - 10 * Mathf.Sign(this._scrollY)) : this._scrollY;

                this._mainMaterial.mainTextureOffset = new Vector2(this._scrollX, this._scrollY);
            }
        }
    }

}
