/*
 * Loops simple motion on the local transform: a back-and-forth translation or scale around the
 * values captured in Start, or a steady rotation. The component turns itself on and off with its
 * renderer's visibility, so motion pauses off screen. Translation and scale follow a triangle wave
 * over cycleTime seconds. The offset grows as speed times elapsed time for the first half of the
 * cycle, then falls back to zero.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
    public class SimpleAnimate : MonoBehaviour
    {

        public enum SimpleAnimateType
        {
            TRANSLATION = 0,
            SCALE,
            ROTATION,
        };

        public SimpleAnimateType animType = SimpleAnimateType.ROTATION;
        public float cycleTime = 1.0f;
        public Vector3 speed;

        Transform _tm;
        float _curCycleTime = 0;

        Vector3 _origScale = Vector3.one;
        Vector3 _origPos = Vector3.zero;

        void Start()
        {
            if (_tm == null)
                _tm = gameObject.transform;

            _curCycleTime = 0;
            _origScale = _tm.localScale;
            _origPos = _tm.localPosition;
        }


        void Awake()
        {

        }

        void OnBecameVisible()
        {
            enabled = true;
        }

        void OnBecameInvisible()
        {
            enabled = false;
        }

        void Update()
        {
            if (this.animType == SimpleAnimateType.TRANSLATION)
            {
                _curCycleTime += Time.deltaTime;
                // The remainder keeps the leftover time, so a long frame does not reset the phase:
                // cycle 1, current 0.95, frame 0.1 gives 0.05 (a frame of 2.1 too).
                if (_curCycleTime > cycleTime)
                    _curCycleTime %= cycleTime;

                float curTimeNormed = _curCycleTime / cycleTime;

                if (curTimeNormed < 0.5f)
                    _tm.localPosition = (curTimeNormed * cycleTime) * speed + _origPos;
                else
                    _tm.localPosition = ((1.0f - curTimeNormed) * cycleTime) * speed + _origPos;
            }
            else if (this.animType == SimpleAnimateType.SCALE)
            {
                _curCycleTime += Time.deltaTime;
                if (_curCycleTime > cycleTime)
                    _curCycleTime %= cycleTime;

                float curTimeNormed = _curCycleTime / cycleTime;

                if (curTimeNormed < 0.5f)
                    _tm.localScale = (curTimeNormed * cycleTime) * speed + _origScale;
                else
                    _tm.localScale = ((1.0f - curTimeNormed) * cycleTime) * speed + _origScale;

            }
            else if (this.animType == SimpleAnimateType.ROTATION)
            {
                // speed is read as degrees per second about each local axis.
                _tm.Rotate(speed * Time.deltaTime, Space.Self);
            }
        }
    }
}
