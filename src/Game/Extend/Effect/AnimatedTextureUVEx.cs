/*
 * Plays a sprite-sheet animation by setting the renderer material's _MainTex offset and scale each
 * frame. The frame index comes from the time elapsed since OnEnable. Frames run left to right,
 * with rows counted from the top of the texture. With isPlayOnce, once frameMax frames have
 * passed, the scale is set to zero to hide the texture, and updates stop until the object is
 * enabled again.
 */
using UnityEngine;

namespace Game.Extend.Effect {

    public class AnimatedTextureUVEx : MonoBehaviour
    {

        /// <summary>
        /// 是否只播放一次
        /// </summary>
        public bool isPlayOnce = false;

        /// <summary>
        /// UV动画的列数
        /// </summary>
        public int uvAnimationTileX = 8;

        /// <summary>
        /// UV动画的行数
        /// </summary>
        public int uvAnimationTileY = 4;

        /// <summary>
        /// UV帧总数
        /// </summary>
        public int frameMax = 32;

        /// <summary>
        /// 播放速度
        /// </summary>
        public float framesPerSecond = 10f;

        /// <summary>
        /// 每一帧计数
        /// </summary>
        private int _index = 0;

        private float _beginTime = 0;
        private bool _hasStop = false;

        void Update()
        {
            if (isPlayOnce && _hasStop)
            {
                return;
            }

            Renderer r = GetComponent<Renderer>();

            // Elapsed whole frames. Example: 1.25 s at 10 fps gives 12.
            int time = (int)((Time.time - _beginTime) * framesPerSecond);
            if (time >= frameMax && isPlayOnce)
            {
                // A zero scale samples a single texel.
                r.material.SetTextureScale ("_MainTex", new Vector2(0.0f, 0.0f));	// 超出不显示
                _hasStop = true;
                return;
            }

            // Example with 8×4 tiles: index 12 gives u = 4 and v = 1. The size is (0.125, 0.25),
            // so the offset is (0.5, 1 - 0.25 - 0.25 = 0.5).
            _index = time % frameMax;


            // 计算Offset

            // Size是1/(UV动画的列数)和1/(UV动画的行数)，
            Vector2 size = new Vector2(1.0f /uvAnimationTileX, 1.0f / uvAnimationTileY );

            // 求出当前是第几列
            int uIndex = _index % uvAnimationTileX;

            // Offset.x累加
            float offsetX = uIndex * size.x;

            // 求出当前是第几行
            int vIndex = _index / uvAnimationTileX;

            // Offset.y累加
            float offsetY = 1.0f - size.y - vIndex * size.y;

            Vector2 offset =  new Vector2(offsetX, offsetY);

            // 材质赋值偏移现
            r.material.SetTextureOffset ("_MainTex", offset);
            r.material.SetTextureScale ("_MainTex", size);	// 超出显示
        }

        /// <summary>
        /// Re-enabling restarts the animation from frame 0 and clears the stopped state.
        /// </summary>
        void OnEnable()
        {
            _index = 0;
            _beginTime = Time.time;
            _hasStop = false;
        }
    }
}
