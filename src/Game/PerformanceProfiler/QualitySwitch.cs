/*
 * Runs a scene-wide benchmark. On start it gathers the scene's lights, terrain, particles,
 * animators, skinned meshes and objects tagged TestObject, applies the starting state of each
 * rendering feature, and starts a GameProfiler fed with frame-rate and/or memory statistics. An
 * on-screen button grid, scaled from a 1920x1080 design layout, cycles each feature through its
 * states and at once reapplies it through the matching Enable method. Each Enable method reads one
 * state field, so a handler must change the field before calling it. Every frame the profiler is
 * updated, and when the component is destroyed it is ended and asked to print.
 */
using UnityEngine;
using System;
using System.Text;

namespace Game.PerformanceProfiler
{
	/// <summary>
	/// The object arrays are filled once in Start, so objects spawned later are missed by the
	/// terrain, character, animation, particle and test-object buttons; lights and renderers are
	/// searched again on every call.
	/// </summary>
	public class QualitySwitch : MonoBehaviour
    {
        /// <summary>
        /// Shadow state cycles 0 to 3; states 0 and 2 give directional lights hard shadows, and
        /// states 1 and 3 give them none.
        /// </summary>
        private int shadowEnable = 0;
        /// <summary>
        /// Animation state cycles 0 to 2: 0 keeps animators and root motion on, 1 turns root motion
        /// off, and 2 disables the animators.
        /// </summary>
        private int animationEnable = 0;
        /// <summary>
        /// Texture state cycles 0 to 3; EnableTexQuality maps each value to a mip limit and
        /// anisotropic mode.
        /// </summary>
        private int textureQuality = 0;
        private int bloomEnable = 0;
        private bool desaturateEnable = false;
        private bool distortionEnable = false;

        /// <summary>
        /// Read only in Start, so it must be set, for example in the Inspector, before the scene
        /// starts; changing it later registers nothing.
        /// </summary>
        public bool MemoryProfile = false;
        /// <summary>
        /// FindGameObjectsWithTag returns only active objects, so objects inactive at start are
        /// never toggled by the Test Objects button.
        /// </summary>
        private GameObject[] testObjects;

        public int Quality = 3;
        private string sceneName = string.Empty;
		
		void Start()
		{
            // Allows no extra per-pixel lights in forward rendering before any toggle runs.
            QualitySettings.pixelLightCount = 0;
			// Only the first Terrain found is cached; its GameObject is what EnableTerrain shows
			// or hides, and a null here makes the Terrain button do nothing.
			Terrain terrainComponent = FindObjectOfType<Terrain>();
			terrain = terrainComponent != null ? terrainComponent.gameObject : null;
            // FindObjectsOfType returns only active objects, so these arrays miss anything
            // inactive or spawned after Start.
            prs = FindObjectsOfType<ParticleRenderer>();
            particleSystems = FindObjectsOfType<ParticleSystem>();
            animators = FindObjectsOfType<Animator>();
            smrs = FindObjectsOfType<SkinnedMeshRenderer>();
            testObjects = GameObject.FindGameObjectsWithTag("TestObject");
			
            // Applies every feature's starting state from the field defaults so the scene matches
            // the buttons before the first click; EnableAlphaTest is not called here, so
            // alpha-tested renderers stay as they are until that button is pressed.
            EnableShadow();
            EnableShader();
            EnableTerrain();
            EnableCharacter();
            EnableAnimation();
            EnableTexQuality();
            EnableParticles();
            EnableAlphaBlend();
            EnableTestObject();
            EnableBloom();
            EnableDesaturate();
            EnableDistortion();

            // Initial a big strig
            StringBuilder str = new StringBuilder(string.Empty, 256);
            for (int s = 0; s < 257; s++) 
            {
                str.Append(s);
            }
			
			// Both design sizes are floats, so this is float division; e.g. a 1280x720 screen
			// gives 1280 / 1920 = 0.667 on both axes, and a button at x = 100 lands at about 67
			// pixels.
			ratio_width = Screen.width/design_width;
			ratio_height = Screen.height/design_height;
            sceneName = Application.loadedLevelName;

            gp = new GameProfiler(sceneName);

            // Both statistics objects are built every time, but only those whose flag is set are
            // registered with the profiler.
            IProfilerStatistics fps = new FPSStatistics(ratio_width, ratio_height);
            IProfilerStatistics memory = new MemoryStatistics();
            if (FPSProfile)
            {
                gp.RegisterStatistics(fps);
            }
            if (MemoryProfile)
            {
                gp.RegisterStatistics(memory);
            }

            gp.Start();

		}

        /// <summary>
        /// Like MemoryProfile, read only in Start; on by default.
        /// </summary>
        public bool FPSProfile = true;
        /// <summary>
        /// True selects shader LOD limit 300, false selects 100.
        /// </summary>
        private bool shaderEnable = true;

        /// <summary>
        /// Terrain state cycles 0 to 3, but EnableTerrain acts only on 0 (hide) and 1 (show), so
        /// the terrain stays visible through 1, 2 and 3 and is hidden only at 0.
        /// </summary>
        private int terrainEnable = 1;
        /// <summary>
        /// Character state cycles 0 to 5; any value above 0 shows the skinned meshes, so only state
        /// 0 hides them.
        /// </summary>
        private int characterEnable = 1;

        private bool alphaTestEnable = true;
        private bool alphaBlendEnable = true;

        /// <summary>
        /// Shadow distance in world units; the ShadowDist button steps it 12, 10, 8, 6, 4 and back
        /// to 12.
        /// </summary>
        private float shadowDistance = 12.0f;
        private bool particleEnable = true;
        private bool testObjectEnable = true;

        /// <summary>
        /// Flipped by the ShowUI button; when false, only that button is drawn.
        /// </summary>
        private bool showUI = true;

        private void OnGUI()
        {
            // Built anew on each OnGUI call; the font scales with the width ratio, e.g. (int)(50 *
            // 0.667) = 33 at 1280 pixels wide.
            GUIStyle style = new GUIStyle();
            style.fontSize = (int)(50 * ratio_width);
            style.fontStyle = FontStyle.Bold;

            // Drawn outside the showUI check so the hidden grid can always be shown again.
            if (GUI.Button(new Rect(1000 * ratio_width, 560 * ratio_height, 200 * ratio_width, 60 * ratio_height), "ShowUI", style))
            {
                showUI = !showUI;
            }

            if (showUI)
            {
                if (GUI.Button(new Rect(100 * ratio_width, 200 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Shadow", style))
                {
                    // Each cycling button increments its state, wraps it to 0 at its count (here
                    // 4, giving 0..3) and then reapplies the feature.
                    shadowEnable += 1;
                    if (shadowEnable == 4)
                    {
                        shadowEnable = 0;
                    }
                    EnableShadow();
                }

                if (GUI.Button(new Rect(100 * ratio_width, 320 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Bloom", style))
                {
                    bloomEnable += 1;
                    if (bloomEnable == 3)
                    {
                        bloomEnable = 0;
                    }
                    EnableBloom();
                }

                if (GUI.Button(new Rect(100 * ratio_width, 440 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Shader", style))
                {
                    shaderEnable = !shaderEnable;
                    EnableShader();
                }

                if (GUI.Button(new Rect(100 * ratio_width, 560 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Terrain", style))
                {
                    terrainEnable += 1;
                    if (terrainEnable == 4)
                    {
                        terrainEnable = 0;
                    }

                    EnableTerrain();
                }

                if (GUI.Button(new Rect(100 * ratio_width, 680 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Character", style))
                {
                    characterEnable += 1;
                    if (characterEnable == 6)
                    {
                        characterEnable = 0;
                    }

                    EnableCharacter();
                }




                if (GUI.Button(new Rect(400 * ratio_width, 200 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Animation", style))
                {
                    animationEnable += 1;
                    if (animationEnable == 3)
                    {
                        animationEnable = 0;
                    }
                    EnableAnimation();
                }

                if (GUI.Button(new Rect(400 * ratio_width, 320 * ratio_height, 200 * ratio_width, 60 * ratio_height), "AlphaTest", style))
                {
                    alphaTestEnable = !alphaTestEnable;
                    EnableAlphaTest();
                }

                if (GUI.Button(new Rect(400 * ratio_width, 440 * ratio_height, 200 * ratio_width, 60 * ratio_height), "TexQuality", style))
                {
                    textureQuality += 1;
                    if (textureQuality == 4)
                    {
                        textureQuality = 0;
                    }
                    EnableTexQuality();
                }

                if (GUI.Button(new Rect(400* ratio_width, 560 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Desaturate", style))
                {
                    desaturateEnable = !desaturateEnable;
                    EnableDesaturate();
                }

                if (GUI.Button(new Rect(400 * ratio_width, 680 * ratio_height, 200 * ratio_width, 60 * ratio_height), "ShadowDist", style))
                {
                    // The exact float compare holds because 12 minus multiples of 2 is exact; the
                    // value goes 10, 8, 6, 4, then reaching 2 resets it to 12, so 2 is never
                    // applied.
                    shadowDistance -= 2.0f;

                    if (shadowDistance == 2.0f)
                    {
                        shadowDistance = 12.0f;
                    }

                    // Set directly rather than through an Enable method, and Start never sets it,
                    // so the starting 12 takes effect only after the first click.
                    QualitySettings.shadowDistance = shadowDistance;
                }





                if (GUI.Button(new Rect(700 * ratio_width, 200 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Particles", style))
                {
                    particleEnable = !particleEnable;
                    EnableParticles();
                }

                if (GUI.Button(new Rect(700 * ratio_width, 320 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Distortion", style))
                {
                    distortionEnable = !distortionEnable;
                    EnableDistortion();
                }

                if (GUI.Button(new Rect(700 * ratio_width, 440 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Alpha Blend", style))
                {
                    alphaBlendEnable = !alphaBlendEnable;
                    EnableAlphaBlend();
                }
                if (GUI.Button(new Rect(700 * ratio_width, 560 * ratio_height, 200 * ratio_width, 60 * ratio_height), "Test Objects", style))
                {
                    testObjectEnable = !testObjectEnable;
                    EnableTestObject();
                }
            }
        }

        private void EnableShadow()
        {
            Light[] lights = FindObjectsOfType<Light>();
            // First every directional light is disabled; the branch below turns them back on with
            // the chosen shadow mode, and non-directional lights are never touched.
            if (lights.Length > 0)
            {
                for (int i = 0; i < lights.Length; i++)
                {
                    Light light = lights[i].GetComponent<Light>();

                    if (null == light)
                    {
                        continue;
                    }

                    if (light.type == LightType.Directional)
                    {
                        lights[i].enabled = false;
                    }
                }
            }

            // Because every directional light was just disabled, each branch must re-enable it; 0
            // and 2 set hard shadows, 1 and 3 set none.
            if (shadowEnable == 0)
            {
                if (lights.Length > 0)
                {
                    for (int i = 0; i < lights.Length; i++)
                    {
                        Light light = lights[i].GetComponent<Light>();

                        if (null == light)
                        {
                            continue;
                        }

                        if (light.type == LightType.Directional)
                        {
                            lights[i].enabled = true;
                            light.shadows = LightShadows.Hard;
                        }
                    }
                }
            }
            else if (shadowEnable == 1)
            {
                if (lights.Length > 0)
                {
                    for (int i = 0; i < lights.Length; i++)
                    {
                        Light light = lights[i].GetComponent<Light>();
                        if (null == light)
                        {
                            continue;
                        }

                        if (light.type == LightType.Directional)
                        {
                            lights[i].enabled = true;
                            light.shadows = LightShadows.None;
                        }
                    }
                }
            }
            else if (shadowEnable == 2)
            {
                if (lights.Length > 0)
                {
                    for (int i = 0; i < lights.Length; i++)
                    {
                        Light light = lights[i].GetComponent<Light>();
                        if (null == light)
                        {
                            continue;
                        }

                        if (light.type == LightType.Directional)
                        {
                            lights[i].enabled = true;
                            light.shadows = LightShadows.Hard;
                        }
                    }
                }
            }
            else if (shadowEnable == 3)
            {
                if (lights.Length > 0)
                {
                    for (int i = 0; i < lights.Length; i++)
                    {
                        Light light = lights[i].GetComponent<Light>();

                        if (null == light)
                        {
                            continue;
                        }
                        if (light.type == LightType.Directional)
                        {
                            lights[i].enabled = true;
                            light.shadows = LightShadows.None;
                        }
                    }
                }
            }
        }

        private void EnableShader()
        {
            // Shader.globalMaximumLOD skips any subshader whose LOD is above the limit, so 100
            // forces the cheapest subshader a shader offers.
            Shader.globalMaximumLOD = shaderEnable ? 300 : 100;	
        }

        private GameObject terrain;
        private void EnableTerrain()
        {
            // A scene without a Terrain leaves this null, and the call does nothing.
            if (terrain != null)
            {
                if (terrainEnable == 0)
                {
                    terrain.SetActive(false);
                }
                else if (terrainEnable == 1)
                {
                    terrain.SetActive(true);
                }
            }
        }

        private SkinnedMeshRenderer[] smrs;
        private void EnableCharacter()
        {
            if (null == smrs)
            {
                return;
            }

            for (int i = 0; i < smrs.Length; i++)
            {
                // Only the renderer is disabled, not the GameObject, so animators and scripts on
                // the character keep running.
                smrs[i].enabled = characterEnable > 0 ? true : false;
            }
        }

        private Animator[] animators;
        private void EnableAnimation()
        {
            if (null == animators)
            {
                return;
            }

            for (int i = 0; i < animators.Length; i++)
            {
                // With state 2 the animator is off and the root-motion flag is set back to true.
                animators[i].applyRootMotion = animationEnable == 1 ? false : true;
                animators[i].enabled = animationEnable != 2 ? true : false;
            }
        }

        private void EnableAlphaTest()
        {
            Renderer[] renderers = FindObjectsOfType<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                // Queue 2450 is Unity's AlphaTest queue and 3000 its Transparent queue, so this
                // picks alpha-tested materials up to but not including transparent ones; only
                // sharedMaterial, the first material slot, is checked.
                if (renderers[i].sharedMaterial.renderQueue >= 2450 && renderers[i].sharedMaterial.renderQueue < 3000)
                {
                    renderers[i].enabled = alphaTestEnable;
                }
            }
        }

        private void EnableAlphaBlend()
        {
            Renderer[] renderers = FindObjectsOfType<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                // Queue 3000 and above covers transparent and overlay materials, which are
                // switched together.
                if (renderers[i].sharedMaterial.renderQueue >= 3000)
                {
                    renderers[i].enabled = alphaBlendEnable;
                }
            }
        }

        private void EnableTexQuality()
        {
            // A masterTextureLimit of 3 drops three mip levels, so textures render at one eighth
            // of their width and height; states 0 to 2 keep full resolution.
            QualitySettings.masterTextureLimit = textureQuality == 3 ? 3 : 0;

            // State 3 matches no branch, so anisotropic filtering keeps the ForceEnable set by
            // state 2.
            if (textureQuality == 0)
            {
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
            }
            else if (textureQuality == 1)
            {
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
            }
            else if (textureQuality == 2)
            {
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
            }
        }

        private ParticleRenderer[] prs;
        private ParticleSystem[] particleSystems;
        private void EnableParticles()
        {
            if (null == particleSystems && null == prs)
            {
                return;
            }

            // Legacy ParticleRenderers are switched by activating or deactivating their whole
            // GameObject.
            for (int i = 0; i < prs.Length; i++)
            {
                prs[i].gameObject.SetActive(particleEnable);
            }

            // Shuriken systems only stop or resume emission, so particles already emitted live out
            // their lifetime.
            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleSystems[i].enableEmission = particleEnable;
            }
        }

        private void EnableTestObject()
        {
            if (null == testObjects)
            {
                return;
            }

            for (int i = 0; i < testObjects.Length; i++)
            {
                // SetActive(false) also hides the object's children and stops their scripts.
                testObjects[i].SetActive(testObjectEnable);
            }
        }

        private void EnableBloom()
        {

        }

        private void EnableDesaturate()
        {

        }

        private void EnableDistortion()
        {

        }

		#region profiler
		
        /// <summary>
        /// Samples frame rate once per updateInterval. Frames are counted each Update, and once
        /// more than a second of real time has passed the count becomes FPS and frame milliseconds,
        /// which are shown on a GUIText and folded into running minima and maxima for Print.
        /// </summary>
        public class FPSStatistics : IProfilerStatistics
        {
            /// <summary>
            /// Minima start high and maxima start at zero, so the first sample sets both.
            /// </summary>
            private float MS_MIN = 1000000;
            private float MS_MAX = 0;
            private float FPS_MIN = 1000000;
            private float FPS_MAX = 0;

            private float MS = 0;
            private float FPS = 0;
            /// <summary>
            /// Sampling window in seconds of real time.
            /// </summary>
            private float updateInterval = 1.0f;

            private float lastInterval;
            private int frames = 0;

            private GUIText gui;

            private StringBuilder sb;

            float ratio_width = 1.0f;
            float ratio_height = 1.0f;
            /// <summary>
            /// The ratios scale the counter's pixel offset the same way the buttons are scaled.
            /// </summary>
            public FPSStatistics(float ratioW, float ratioH)
            {
                ratio_width = ratioW;
                ratio_height = ratioH;
            }

            public void Start()
            {
                UnityEngine.Debug.Log("+++++++++++++++++ FPS Statistics Start +++++++++++++++++++");
                // realtimeSinceStartup ignores Time.timeScale, so slowed or paused game time does
                // not skew the rate.
                lastInterval = Time.realtimeSinceStartup;
                frames = 0;
                // A high target keeps the measured rate from being held down by a lower frame cap.
                Application.targetFrameRate = 300;
                if (null == sb)
                {
                    sb = new StringBuilder();
                }
            }

            public void Update()
            {
                // Whatever , always set the targetFrameRate to 300
                if (Application.targetFrameRate != 300)
                {
                    Application.targetFrameRate = 300;
                }

                ++frames;
                float timeNow = Time.realtimeSinceStartup;
                // Runs only when strictly more than one interval has passed; e.g. 45 frames over
                // 1.02 s gives FPS 44.1 and MS 1000 / 44.1 = 22.7.
                if (timeNow > lastInterval + updateInterval)
                {
                    // Created on the first completed interval; HideAndDontSave keeps it out of the
                    // hierarchy and alive across scene loads, so End has to destroy it.
                    if (!gui)
                    {
                        GameObject go = new GameObject("FPSCounter");
                        go.AddComponent<GUIText>();
                        go.hideFlags = HideFlags.HideAndDontSave;
                        go.transform.position = Vector3.zero;
                        gui = go.GetComponent<GUIText>();

                        gui.fontSize = 20;
                        gui.pixelOffset = new Vector2(1000 * ratio_width, 700 * ratio_height);
                    }
                    FPS = frames / (timeNow - lastInterval);
                    FPS_MIN = Mathf.Min(FPS, FPS_MIN);
                    FPS_MAX = Mathf.Max(FPS, FPS_MAX);

                    // The clamped divisor avoids division by zero when FPS is 0.
                    MS = 1000.0f / Mathf.Max(FPS, 0.00001f);
                    MS_MIN = Mathf.Min(MS, MS_MIN);
                    MS_MAX = Mathf.Max(MS, MS_MAX);
                    // One StringBuilder is cleared and reused instead of building a new string
                    // each interval.
                    sb.Remove(0, sb.Length);

                    sb.Append(" MS : ");
                    sb.Append(MS);
                    sb.Append(" FPS : ");
                    sb.Append(FPS);

                    gui.text = sb.ToString();

                    // Resetting both starts the next window at this sample.
                    frames = 0;
                    lastInterval = timeNow;
                }
            }

            public void End()
            {
                // Clear
                if (gui)
                {
                    // DestroyImmediate removes the hidden counter object at once, since its hide
                    // flags would otherwise keep it alive.
                    UnityEngine.Object.DestroyImmediate(gui.gameObject);
                }
                UnityEngine.Debug.Log("+++++++++++++++++ FPS Statistics End +++++++++++++++++++");
            }

            public void Print()
            {
                UnityEngine.Debug.Log("------------------ FPS Statistics Result ------------------");
                // The avg is the midpoint of min and max, not a mean over samples; e.g. min 30 and
                // max 60 report 45.
                UnityEngine.Debug.Log("FPS : min : " + FPS_MIN + " max : " + FPS_MAX + " avg : " + (FPS_MIN + FPS_MAX) * 0.5f);
                UnityEngine.Debug.Log("MS : min : " + MS_MIN + " max : " + MS_MAX + " avg : " + (MS_MIN + MS_MAX) * 0.5f);
            }
        }

        /// <summary>
        /// Reads Unity Profiler memory counters each Update. Heap and Mono sizes keep running
        /// minima and maxima, while the three total-memory figures are overwritten, so Print shows
        /// only the last sample of those.
        /// </summary>
        public class MemoryStatistics : IProfilerStatistics
        {
            /// <summary>
            /// Minima start at 1,000,000,000 bytes so a smaller reading replaces them.
            /// </summary>
            private uint uUsedHeapSizeMin = 1000000000;
            private uint uUsedHeapSizeMax = 0;
            private uint uMonoHeapSizeMin = 1000000000;
            private uint uMonoHeapSizeMax = 0;
            private uint uMonoUsedSizeMin = 1000000000;
            private uint uMonoUsedSizeMax = 0;

            private uint uTotalAllocatedMem = 0;
            private uint uTotalReservedMem = 0;
            private uint uTotalUnusedReservedMem = 0;


            public void Start()
            {
                UnityEngine.Debug.Log("+++++++++++++++++ Memory Statistics Start +++++++++++++++++++");
            }

            public void Update()
            {
                uUsedHeapSizeMax = Math.Max(uUsedHeapSizeMax, Profiler.usedHeapSize);
                uUsedHeapSizeMin = Math.Min(uUsedHeapSizeMin, Profiler.usedHeapSize);

                uMonoUsedSizeMax = Math.Max(uMonoUsedSizeMax, Profiler.GetMonoUsedSize());
                uMonoUsedSizeMin = Math.Min(uMonoUsedSizeMin, Profiler.GetMonoUsedSize());

                uMonoHeapSizeMax = Math.Max(uMonoHeapSizeMax, Profiler.GetMonoHeapSize());
                uMonoHeapSizeMin = Math.Min(uMonoHeapSizeMin, Profiler.GetMonoHeapSize());

                // Overwritten every frame, so only the final values reach Print.
                uTotalAllocatedMem = UnityEngine.Profiler.GetTotalAllocatedMemory();
                uTotalReservedMem = UnityEngine.Profiler.GetTotalReservedMemory();
                uTotalUnusedReservedMem = UnityEngine.Profiler.GetTotalUnusedReservedMemory();
            }

            public void End()
            {
                UnityEngine.Debug.Log("+++++++++++++++++ Memory Statistics End +++++++++++++++++++");
            }

            public void Print()
            {
                UnityEngine.Debug.Log("------------------ Memory Statistics Result ------------------");

                UnityEngine.Debug.Log("Total Allocated Memory : " + uTotalAllocatedMem + " Bytes");
                UnityEngine.Debug.Log("Total Reserved Memory : " + uTotalReservedMem + " Bytes");
                UnityEngine.Debug.Log("Total Unused Reserved Memory : " + uTotalUnusedReservedMem + " Bytes");
                UnityEngine.Debug.Log("Used Heap Size [Applicaiton]: min : " + uUsedHeapSizeMin + " Bytes max : " + uUsedHeapSizeMax + " Bytes");
                UnityEngine.Debug.Log("Mono Heap Size [Mono]: min : " + uMonoHeapSizeMin + " Bytes max : " + uMonoHeapSizeMax + " Bytes");
                UnityEngine.Debug.Log("Mono Used Size [Mono]: min : " + uMonoUsedSizeMin + " Bytes max : " + uMonoUsedSizeMax + " Bytes");
            }
        }

        /// <summary>
        /// Stays null until Start builds it, which is why Update and OnDestroy check it.
        /// </summary>
        GameProfiler gp;
        private void Update()
        {
            if (null != gp)
            {
                gp.Update();
            }
        }

        private void OnDestroy()
        {
            if (null != gp)
            {
                // Ended and then printed when the component is destroyed, such as when its scene
                // unloads.
                gp.End();
                gp.Print();
            }
        }
		#endregion
		
		/// <summary>
		/// Design resolution the GUI coordinates are written against; Start divides the screen size
		/// by these values.
		/// </summary>
		public float design_width = 1920;
		public float design_height = 1080;
		/// <summary>
		/// Stays 1 until Start overwrites it.
		/// </summary>
		private float ratio_width = 1.0f;
		private float ratio_height = 1.0f;
	}
}
