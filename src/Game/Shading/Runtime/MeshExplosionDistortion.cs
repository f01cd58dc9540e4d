/*
 * Drives a looping distortion effect on this object's material. While enabled, it asks
 * DistortionRenderPass to handle the main camera; each LateUpdate it advances a timer, samples the
 * two curves at the normalised time, and writes strength, alpha and pixel size into the material.
 * The visibility callbacks turn the component on and off, so the pass and the updates run only
 * while a camera sees the renderer.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
    [DisallowMultipleComponent]
    public class MeshExplosionDistortion : MonoBehaviour
    {

        public bool Distortion;
        private float distortTime;
        private Renderer renderer;
        private float LifeTime = 1f;

        public AnimationCurve DistortionStrength;
        public AnimationCurve DistortionAlpha;

        bool IsLoop = true;
        void Start()
        {
            renderer = gameObject.GetComponent<Renderer>();

        }

        void OnEnable()
        {
            DistortionRenderPass.EnableDistortionRenderPassFor(Camera.main);
        }

        void OnDisable()
        {
            if (Distortion)
            {
                distortTime = 0f;
            }
            DistortionRenderPass.DisableDistortionRenderPassFor(Camera.main);
        }

        void OnBecameVisible()
        {
            enabled = true;
        }
        void OnBecameInvisible()
        {
            enabled = false;
        }

        void LateUpdate()
        {
            Distort();
        }


        private void Distort()
        {
            if (!Distortion)
                return;
            distortTime += Time.deltaTime;
            // IsLoop is true, so reaching LifeTime wraps the timer back to 0.
            if (distortTime >= LifeTime)
            {
                if (IsLoop)
                {
                    distortTime = 0;
                }
                else
                {
                    distortTime = LifeTime;
                }
            }
            else if (distortTime < 0)
            {
                distortTime = 0;
            }


            float Mult = distortTime / LifeTime;

            // The curve output is clamped to -5..5 and then scaled by 1000; e.g. 0.3 becomes 300.
            float strength = Mathf.Clamp(DistortionStrength.Evaluate(Mult), -5, 5) * 1000;
            float alpha = Mathf.Clamp(DistortionAlpha.Evaluate(Mult), 0, 1);
            Color col = gameObject.GetComponent<Renderer>().material.GetColor("_baseColor");
            col.a = alpha;

            renderer.material.SetFloat("_strength", strength);
            renderer.material.SetColor("_baseColor", col);
            // Reciprocal screen size gives the size of one pixel in screen space; e.g. 1 / 1920 is
            // about 0.00052.
            renderer.material.SetVector("_screenParam", new Vector4(1f / Screen.width, 1f / Screen.height, 0, 0));
        }
    }
}
