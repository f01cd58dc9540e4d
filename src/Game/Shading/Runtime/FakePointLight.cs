/*
 * Fakes a point light in two ways: it adds its colour into the spherical-harmonic coefficients of
 * nearby baked light probes every frame, and, when FakePointLightSettings.bRealLight is set, it
 * feeds its own renderer's material a view-space light position and the stencil state for a
 * light-volume pass. Each Update restores the baked probe data through
 * LightProbesManager.PreFrame, gathers probe indices from the manager's space partition, refreshes
 * intensity, range and position from the curve and transform, then adds the light to each gathered
 * probe. LateUpdate hands the summed coefficients back through PostFrame. All lights add into one
 * static coefficient array, so the order PreFrame, every light's Update, then PostFrame puts every
 * light into one frame's total.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Shading.Runtime
{
    public static class FakePointLightSettings
    {
        /// <summary>
        /// When true, Update also drives the light-volume material and OnDisable turns off the
        /// normal-depth pass for the main camera; when false, only probe lighting is produced.
        /// </summary>
        public static bool bRealLight = false;
        public static bool enableFakePointLight = true;
        /// <summary>
        /// Multiplies the curve intensity before it is spread into probes; with the default 4, a
        /// curve value of 0.5 reaches AddSHPointLight as 2.
        /// </summary>
        public static float lightProbeIntensityScale = 4.0f;
    }

    public class FakePointLight : MonoBehaviour
    {
        /// <summary>
        /// Sampled at Time.timeSinceLevelLoad in setParams; if null, _intensity keeps its last
        /// value, which is 0 at start.
        /// </summary>
        public AnimationCurve intensityCurve;
        public Color color = Color.black;
        /// <summary>
        /// Used as the radius when positive; zero or negative falls back to half of localScale.x,
        /// so a scale of 4 gives 2.
        /// </summary>
        public float range;
        /// <summary>
        /// World-space shift added to the transform position to get the light centre for probes and
        /// the shader; the inside test and the gizmo do not use it.
        /// </summary>
        public Vector3 offset = Vector3.zero;
        /// <summary>
        /// Indices into LightProbesManager.probePositions; each index also selects the 27-float
        /// block starting at index*27 in the coefficient array.
        /// </summary>
        public List<int> lightProbes;

        /// <summary>
        /// Per-frame values written by setParams and exposed through the read-only properties
        /// below.
        /// </summary>
        protected float _intensity = 0;
        protected float _range = 0;
        protected Vector3 _position = Vector3.zero;

        /// <summary>
        /// Last result of CheckCameraInside, so the stencil state is rewritten only when the camera
        /// crosses the sphere.
        /// </summary>
        bool isEyeInside = false;
        Camera camera;

        public Vector3 Position { get { return _position; } }
        public float Range { get { return _range; } }
        public float Intensity { get { return _intensity; } }

        /// <summary>
        /// Fills lightProbes with the probes that the manager's space partition finds within _range
        /// of _position. It runs only after the level has started. In edit mode outside play it
        /// rebuilds on every call; in play it rebuilds only while the list is null or empty, so a
        /// light with no probes in reach queries again on every Update.
        /// </summary>
        public void collectLightProbes()
        {
            if (!LightProbesManager.bLevelStart)
                return;

            bool isUpdateNeeded = Application.isEditor && !Application.isPlaying;
            if (!isUpdateNeeded)
                isUpdateNeeded = (lightProbes == null || lightProbes.Count == 0);

            if (isUpdateNeeded)
            {
                if (lightProbes == null)
                    lightProbes = new List<int>();

                lightProbes.Clear();

                //set params at first
                setParams();

                LightProbesManager.CollectLightProbes(_position, _range, ref lightProbes);
            }
        }

        /// <summary>
        /// Empties the list so the next play-mode collectLightProbes call gathers probes again;
        /// LightProbesManager.ResetLightProbe calls this on every light.
        /// </summary>
        public void ClearLightProbes()
        {
            if (lightProbes == null)
                return;

            lightProbes.Clear();
        }

        // Use this for initialization
        void Start()
        {

        }

        void OnEnable()
        {
            // A collider on the light object is switched off whenever the component is enabled.
            Collider collider = this.gameObject.GetComponent<Collider>();
            if (collider != null)
                collider.enabled = false;
        }

        void OnDisable()
        {
            if (FakePointLightSettings.bRealLight)
                NormalDepthRenderPass.DisableNormalDepthRenderPassFor(Camera.main);
        }

        void OnBecameVisible()
        {
            // Toggling enabled stops Update and LateUpdate, and with them this light's probe
            // contribution and material updates, while its renderer is not visible.
            enabled = true;
        }

        void OnBecameInvisible()
        {
            enabled = false;
        }

        // Update is called once per frame
        void Update()
        {
            // Only the first light updated in a frame restores the baked coefficients; later calls
            // see bReset already set and return.
            LightProbesManager.PreFrame();

            collectLightProbes();

            // Called again after collection so the intensity follows the curve every frame, even
            // when the probes are already cached.
            setParams();

            if (FakePointLightSettings.bRealLight)
            {
                CheckCameraInside();

                // set uniforms
                Vector3 vsLightPos = Camera.main.worldToCameraMatrix.MultiplyPoint(_position);

                // Colour goes in xyz and the curve intensity in w. Reading Renderer.material gives
                // this renderer its own material instance, so these values do not reach other
                // objects that share the asset.
                this.gameObject.GetComponent<Renderer>().material.SetVector("_LightColor", new Vector4(color.r, color.g, color.b, _intensity));
                // pack the inverse range in .w, so we can avoid a per-pixel divide
                this.gameObject.GetComponent<Renderer>().material.SetVector("_LightPosVS", new Vector4(vsLightPos.x, vsLightPos.y, vsLightPos.z, 1.0f / _range));
            }

            UpdateLightProbes();
        }

        void LateUpdate()
        {
            // Runs after every Update in the frame, so the first light's PostFrame uploads the sum
            // of all lights' contributions and clears bReset for the next frame.
            LightProbesManager.PostFrame();
        }

        void setParams()
        {
            if (intensityCurve != null)
                _intensity = intensityCurve.Evaluate(Time.timeSinceLevelLoad);

            _range = range > 0 ? range : this.gameObject.transform.localScale.x * 0.5f;
            _position = this.gameObject.transform.position + offset;
        }

        /// <summary>
        /// Decides whether the camera is inside the light's sphere and switches the material's
        /// depth and stencil settings to match. The camera is cached on the first success, which
        /// forces a write so the material starts in a known state. The test uses the transform
        /// position without offset and a radius of half localScale.x, ignoring range; with a scale
        /// of 6 and the camera 2.5 units away, it counts as inside.
        /// </summary>
        void CheckCameraInside()
        {
            bool forceReset = false;

            if (camera == null)
            {
                camera = (Camera.main != null ? Camera.main : Camera.current);
                if (camera == null)
                    return;

                forceReset = true;
            }

            float radius = this.gameObject.transform.localScale.x * 0.5f;
            bool isInside = Vector3.SqrMagnitude(camera.transform.position - this.gameObject.transform.position)
                        < radius * radius;

            if (forceReset || isInside != isEyeInside)
            {
                // Missing properties only produce a warning; the SetInt calls below still run.
                if (!this.gameObject.GetComponent<Renderer>().material.HasProperty("_StencilCompFront")
                || !this.gameObject.GetComponent<Renderer>().material.HasProperty("_StencilPassFrontOp")
                || !this.gameObject.GetComponent<Renderer>().material.HasProperty("_StencilCompBack")
                || !this.gameObject.GetComponent<Renderer>().material.HasProperty("_StencilPassBackOp"))
                {
                    Debug.LogWarning("There is no properties in the materail : " + this.gameObject.GetComponent<Renderer>().material.name);
                }

                isEyeInside = isInside;
                // Inside: the depth test always passes and the stencil changes only on depth
                // failure, decrementing for front faces and incrementing for back faces.
                if (isEyeInside)
                {
                    Debug.LogWarning("is Inside");

                    // Set the comparison function to always and the stencil operations accordingly.
                    // Do this for both front and back faces.
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_ZComp", (int)UnityEngine.Rendering.CompareFunction.Always); // Force g_ZTest to 8
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilCompFront", (int)UnityEngine.Rendering.CompareFunction.Always); // Force g_StencilCompareFront to 8
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilPassFrontOp", (int)UnityEngine.Rendering.StencilOp.Keep); // Force g_StencilOpPassFront to 0
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilZFailFrontOp", (int)UnityEngine.Rendering.StencilOp.DecrementWrap); // Force g_StencilOpZFailFront to 7
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilCompBack", (int)UnityEngine.Rendering.CompareFunction.Always); // Force g_StencilCompareBack to 8
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilPassBackOp", (int)UnityEngine.Rendering.StencilOp.Keep); // Force g_StencilOpPassBack to 0
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilZFailBackOp", (int)UnityEngine.Rendering.StencilOp.IncrementWrap); // Force g_StencilOpZFailBack to 6
                }
                else
                {
                    // Set the comparison function to always and the stencil operations accordingly.
                    // Do this for both front and back faces.
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilCompFront", (int)UnityEngine.Rendering.CompareFunction.Always); // Force g_StencilCompareFront to 8
                    // Outside: the depth test is LessEqual and the stencil changes on depth pass,
                    // incrementing for front faces and decrementing for back faces.
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilPassFrontOp", (int)UnityEngine.Rendering.StencilOp.IncrementWrap); // Force g_StencilOpPassFront to 6
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilZFailFrontOp", (int)UnityEngine.Rendering.StencilOp.Keep); // Force g_StencilOpZFailFront to 0
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilCompBack", (int)UnityEngine.Rendering.CompareFunction.Always); // Force g_StencilCompareBack to 8
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilPassBackOp", (int)UnityEngine.Rendering.StencilOp.DecrementWrap); // Force g_StencilOpPassBack to 7
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_StencilZFailBackOp", (int)UnityEngine.Rendering.StencilOp.Keep); // Force g_StencilOpZFailBack to 0
                    this.gameObject.GetComponent<Renderer>().material.SetInt("_ZComp", (int)UnityEngine.Rendering.CompareFunction.LessEqual); // Force g_ZTest to 4
                }
            }
        }

        /// <summary>
        /// Adds this light to every cached probe, passing the curve intensity times
        /// lightProbeIntensityScale and the block start probeIdx*27; probe 3, for example, writes
        /// coefficients 81 through 107.
        /// </summary>
        void UpdateLightProbes()
        {
            if (!LightProbesManager.bLevelStart)
                return;

            if (lightProbes == null)
                return;

            int probeIdx;
            for (int i = 0; i < lightProbes.Count; ++i)
            {
                probeIdx = lightProbes[i];
                AddSHPointLight(color, _position, _range, _intensity * FakePointLightSettings.lightProbeIntensityScale, probeIdx * 27, LightProbesManager.probePositions[probeIdx]);
            }
        }

        /// <summary>
        /// Adds light arriving from direction to one probe's order-2 spherical harmonics. The nine
        /// basis values along direction go into the shared dirFactors buffer, then each is
        /// multiplied by the scaled colour and accumulated. Coefficient j of channel c sits at
        /// index + 3*j + c, so with index 54 the green term of j = 1 is element 58.
        /// </summary>
        void AddSHDirectionalLight(Color color, Vector3 direction, float intensity, int index)
        {
            float Y00 = 0.2820948f;
            float Y1 = 0.48860252f;
            float Y2 = 1.0925485f;
            float Y20 = 0.9461747f;
            float Y22 = 0.54627424f;

            LightProbesManager.dirFactors[0] = Y00;
            LightProbesManager.dirFactors[1] = -direction.y * Y1;
            LightProbesManager.dirFactors[2] = direction.z * Y1;
            LightProbesManager.dirFactors[3] = -direction.x * Y1;
            LightProbesManager.dirFactors[4] = direction.x * direction.y * Y2;
            LightProbesManager.dirFactors[5] = -direction.y * direction.z * Y2;
            LightProbesManager.dirFactors[6] = (direction.z * direction.z - 1.0f / 3.0f) * Y20;
            LightProbesManager.dirFactors[7] = -direction.x * direction.z * Y2;
            LightProbesManager.dirFactors[8] = (direction.x * direction.x - direction.y * direction.y) * Y22;

            // pre-multiply by directional light constant to save a multiply inside the loop
            float dirLightScale = 2.956793f;

            intensity *= 2;

            // The final weight per channel is colour × intensity × 2 × dirLightScale, computed
            // once outside the loop.
            float r = color.r * intensity * dirLightScale;
            float g = color.g * intensity * dirLightScale;
            float b = color.b * intensity * dirLightScale;

            for (int j = 0; j < 9; ++j)
            {
                float factor = LightProbesManager.dirFactors[j];

                LightProbesManager.coefficients[index + 3 * j + 0] += factor * r;
                LightProbesManager.coefficients[index + 3 * j + 1] += factor * g;
                LightProbesManager.coefficients[index + 3 * j + 2] += factor * b;
            }
        }

        /// <summary>
        /// Turns a point light into a directional contribution for one probe, attenuated by 1 / (1
        /// + d² / range²). At d = range the intensity halves, and at d = 2·range it drops to a
        /// fifth. The direction passed on runs from the probe toward the light, normalised.
        /// </summary>
        void AddSHPointLight(Color color, Vector3 position, float range, float intensity, int index, Vector3 probePosition)
        {
            Vector3 lightToProbe = position - probePosition;
            float falloff = 1.0f / (1.0f + lightToProbe.sqrMagnitude / (range * range));

            AddSHDirectionalLight(color, lightToProbe.normalized, intensity * falloff, index);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(0, 1, 0, 0.25f);
            // The gizmo sphere uses the transform position and the same range fallback as
            // setParams, without offset.
            Gizmos.DrawSphere(this.gameObject.transform.position, range > 0 ? range : this.gameObject.transform.localScale.x * 0.5f);
        }
    }
}
