/*
 * Builds cameras and objects with the SceneTest helpers and adds the game's render-pass and
 * shading components. It then steps frames and reads back pass state, shader globals, material
 * properties and private fields. Components go onto inactive objects so their fields can be set
 * before they wake, and activation then starts them. The screen is fixed at 1280x720, and the
 * static settings that tests change are reset before and after each test. This keeps the expected
 * numbers fixed, since many derive from screen size, baked probe values or frame times. Passes are
 * looked up by id on the camera's RenderPassPipeline, and several tests check the reference counts
 * that keep shared passes alive.
 */
using System.Reflection;
using Game.Shading.Runtime;
using UnityEngine;
using Xunit;
using static Game.Shading.Runtime.GameQualitySettings;

// Rendering: render passes, post effects and shading components on cameras and objects of a stand-in
// scene, the shader loader registered by the game's start (UMain).
public class RenderingTests : SceneTest
{
    public RenderingTests()
    {
        // 1280x720 is the base for many expected values below: the 1/1280 and 1/720 screen
        // parameters, the 320x180 quarter-size textures and the distortion mesh rows.
        EngineHost.SetScreen(1280, 720);
        ResetStatics();
    }

    public override void Dispose()
    {
        // Reset again on the way out, so the values a test changed do not carry into other test
        // classes.
        ResetStatics();
        base.Dispose();
    }

    static void ResetStatics()
    {
        // These are the values every test starts from; tests that need other values set them after
        // construction.
        FakePointLightSettings.bRealLight = false;
        NormalDepthRenderPassSettings.AllowNormalDepthTotalCount = 100;
        DistortionRenderPassSettings.UseVersion = 0;
    }

    /// <summary>
    /// Reads a private instance field by name; with a wrong name, GetField returns null and the
    /// call throws.
    /// </summary>
    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    /// <summary>
    /// Passes when the difference vector is shorter than 1e-3. Vector3 and Color arguments convert
    /// to Vector4 implicitly, a Vector3 with w set to 0.
    /// </summary>
    static void Near(Vector4 expected, Vector4 actual) =>
        Assert.True((expected - actual).magnitude < 1e-3f, $"expected ({expected.x}, {expected.y}, {expected.z}, {expected.w}), got ({actual.x}, {actual.y}, {actual.z}, {actual.w})");

    /// <summary>
    /// Both tangents equal the slope, so the curve is the straight line from the first value at
    /// time 0 to the second at time 1: Linear(0, 1) evaluates to t, and Linear(1, 1) to 1
    /// throughout.
    /// </summary>
    static AnimationCurve Linear(float from, float to) =>
        new AnimationCurve(new Keyframe(0, from, to - from, to - from), new Keyframe(1, to, to - from, to - from));

    // An inactive object with a 2x2x2 mesh and a renderer, as a scene holds one.
    static GameObject Box(string name, Vector3 position)
    {
        var go = Inactive(name);
        go.transform.position = position;
        // Two vertices at -1 and +1 give bounds 2 wide on each axis, centred on the object.
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { -Vector3.one, Vector3.one } };
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Test/Diffuse"));
        return go;
    }

    static MeshExplosionDistortion Explosion(string name)
    {
        var go = Box(name, new Vector3(0, 0, 5));
        // The red base colour is what the alpha curve later changes; it is read back as (1, 0, 0,
        // alpha).
        go.GetComponent<Renderer>().sharedMaterial.SetColor("_baseColor", Color.red);
        return go.AddComponent<MeshExplosionDistortion>();
    }

    // The main camera with the bloom/DOF/colour-grading effect, its fields set before it wakes.
    static MOGO2_MobileBloomDofColorGrading Bloom(Camera cam, Action<MOGO2_MobileBloomDofColorGrading> set = null)
    {
        // Deactivating the camera's object lets the component be added and configured before it
        // wakes; reactivating it starts the effect.
        cam.gameObject.SetActive(false);
        var b = cam.gameObject.AddComponent<MOGO2_MobileBloomDofColorGrading>();
        b.FocusTransform = new GameObject("Focus").transform;
        // The focus is 2 below the origin; the _DepthFar of 0.5 expected later is 1 / (0 - (-2)).
        b.FocusTransform.position = new Vector3(0, -2, 5);
        set?.Invoke(b);
        cam.gameObject.SetActive(true);
        return b;
    }

    /// <summary>
    /// Looks the pass up by id on the camera's RenderPassPipeline and casts it to the requested
    /// type.
    /// </summary>
    static T Pass<T>(Camera cam, RenderPassID id) where T : RenderPass => (T)cam.GetComponent<RenderPassPipeline>().GetRenderPass(id);

    static PostProcessMobileBloomDofColorGrading BloomEffect(Camera cam) =>
        (PostProcessMobileBloomDofColorGrading)Pass<PostProcessRenderPass>(cam, RenderPassID.RPID_POSTPROCESS).GetPostEffect(PostProcessEffectID.PPEID_BLOOMDOFCG);

    // The level's baked probes (coefficient k of a probe: 1 + k / 100) and its LightProbeMgrProxy, started on the next frame.
    static LightProbeMgrProxy LevelProbes(params Vector3[] positions)
    {
        // Coefficients come from Baked, so any light added later shows as a difference from 1 + k
        // / 100.
        LightmapSettings.lightProbes = new LightProbes { positions = positions, coefficients = Baked(positions.Length) };
        var go = Inactive("LightProbes");
        var proxy = go.AddComponent<LightProbeMgrProxy>();
        // The partition is set before activation so the proxy finds voxels of size 2 when it
        // wakes.
        proxy.sp = new LightProbesSPVoxel { voxelSize = 2f };
        go.SetActive(true);
        return proxy;
    }

    /// <summary>
    /// 27 floats per probe; i % 27 / 100f is (i % 27) / 100, so index 28 gives 1.01, like index 1.
    /// </summary>
    static float[] Baked(int probes) => Enumerable.Range(0, probes * 27).Select(i => 1 + i % 27 / 100f).ToArray();

    /// <summary>
    /// The 27 coefficients of one probe, read from the level's current probe data.
    /// </summary>
    static float[] Probe(int index) => LightmapSettings.lightProbes.coefficients.Skip(index * 27).Take(27).ToArray();

    static FakePointLight PointLight(string name, Vector3 position, float range)
    {
        var go = Inactive(name);
        go.transform.position = position;
        var fl = go.AddComponent<FakePointLight>();
        fl.range = range;
        fl.color = Color.white;
        // With a constant intensity of 1 and white light, only distance and range decide each
        // probe's share.
        fl.intensityCurve = Linear(1, 1);
        go.SetActive(true);
        return fl;
    }

    [Fact]
    public void MobileBloomDofColorGrading_AddsPassesDrawsAndRemovesThem()
    {
        var cam = StartGame();
        var bloom = Bloom(cam, b => { b.BloomCutoff = 0.3f; b.BloomStrength = 0.6f; b.DOFApature = 2f; b.ColorMatrix0 = new Vector4(0.5f, 0, 0, 0); b.Saturation = 0.7f; });
        Frames(2);
        var rtt = Pass<RenderToTextureRenderPass>(cam, RenderPassID.RPID_RTT);
        var pp = Pass<PostProcessRenderPass>(cam, RenderPassID.RPID_POSTPROCESS);
        var fx = BloomEffect(cam);
        Assert.True(rtt.Initialized && pp.Initialized && cam.GetComponent<RenderPassPipeline>().HasPostProcess);
        Assert.Equal(0, cam.cullingMask);   // the RTT camera draws the scene now
        // Update handed the parameters on: matrix path and shader LOD of colour-grading quality 1.
        Assert.Equal(250, fx.ShaderApply.maximumLOD);
        // The colour matrix and saturation reach the apply material unchanged.
        Near(new Vector4(0.5f, 0, 0, 0), fx.MateralApply.GetVector("_ColorMatrix0"));
        Assert.Equal(0.7f, fx.MateralApply.GetFloat("_Saturation"));
        // The frame drew from the scene texture.
        Assert.Equal((0.3f, 0.6f, 2f), (Shader.GetGlobalFloat("_BloomCutoff"), Shader.GetGlobalFloat("_BloomStrength"), Shader.GetGlobalFloat("_DOFApature")));
        Near(new Vector4(0.5f, 0, 0, 0), Shader.GetGlobalVector("_DepthFar"));   // height DOF: 1 / (camera y - focus y)
        // The scene texture global and the effect's input are the same RTT output.
        Assert.Same(rtt.RTOutput, Shader.GetGlobalTexture("_SceneTexture"));
        Assert.Same(rtt.RTOutput, fx.RTInput);

        // Disabling the component removes its effect; with no other user, both passes tear down
        // and the camera draws every layer again (-1).
        bloom.enabled = false;
        Assert.Null(pp.GetPostEffect(PostProcessEffectID.PPEID_BLOOMDOFCG));
        Assert.False(pp.Initialized || rtt.Initialized || cam.GetComponent<RenderPassPipeline>().HasPostProcess);
        Assert.Equal(-1, cam.cullingMask);
    }

    [Fact]
    public void LightShaftAndScreenDistortion_DrawInsideTheBloom()
    {
        var cam = StartGame();
        var shaft = Inactive("Shaft").AddComponent<MOGO2_LightShaftEffect>();
        shaft.LightSource = new GameObject("Sun").transform;
        shaft.LightSource.position = new Vector3(0, 0, 10);   // the screen's centre
        // With the source at the screen centre, _LightShaftParams below holds (0.5, 0.5) for the
        // position, then the blur radius 0.3 and the intensity 2.
        shaft.Intensity = 2f;
        shaft.BlurRadius = 0.3f;
        var distort = Inactive("Distort").AddComponent<MOGO2_ScreenDistortionEffect>();
        distort.VerticesCountX = 5;
        distort.amount = 2f;
        // Both effects are woken before the bloom that takes them is added.
        shaft.gameObject.SetActive(true);
        distort.gameObject.SetActive(true);
        Bloom(cam, b => { b.LightShaft = shaft; b.ScreenDistortion = distort; });
        Frames(2);
        var mat = BloomEffect(cam).MateralApply;
        var shaftMat = Field<Material>(shaft, "_material");
        // The shaft read the blurred scene (_BlurTexD's buffer) and wrote the one the bloom blends as _BlurTexA.
        Assert.Same(mat.GetTexture("_BlurTexD"), shaftMat.mainTexture);
        Assert.NotNull(mat.GetTexture("_BlurTexA"));
        // The shaft writes to a different buffer from the one it reads.
        Assert.NotSame(shaftMat.mainTexture, mat.GetTexture("_BlurTexA"));
        Near(new Vector4(0.5f, 0.5f, 0.3f, 2f), shaftMat.GetVector("_LightShaftParams"));
        // The distortion mesh: 5 columns, rows by the screen's aspect (cells of 1280/4: 720/320 + 1 = 3).
        Assert.Equal(15, Field<Mesh>(distort, "mesh").vertexCount);
        // The first component is the amount, 2.
        Near(new Vector4(2f, 1f, 20f, 0f), mat.GetVector("_DistortParam"));
        // Draw itself: from the source into the destination through its own material.
        var src = new RenderTexture(64, 64, 0);
        var dst = new RenderTexture(64, 64, 0);
        // Called directly, Draw must leave the source as the material's main texture and the
        // destination as the active render texture.
        shaft.Draw(src, dst);
        Assert.Same(src, shaftMat.mainTexture);
        Assert.Same(dst, RenderTexture.active);
    }

    [Fact]
    public void MeshExplosionDistortion_CurvesDriveMaterialAndPassesFollowIt()
    {
        var cam = StartGame();
        var d = Explosion("Explosion");
        d.Distortion = true;
        d.DistortionStrength = Linear(0, 1);
        d.DistortionAlpha = Linear(1, 0);
        d.gameObject.SetActive(true);
        // Three frames of 0.1 s put both curves at 0.3: the strength is expected as 300 to one
        // decimal place, and the alpha as 1 - 0.3 = 0.7 on the red base colour.
        Frames(3, 0.1f);
        var mat = d.GetComponent<Renderer>().material;
        Assert.Equal(300f, mat.GetFloat("_strength"), 1);
        Near(new Vector4(1, 0, 0, 0.7f), mat.GetColor("_baseColor"));
        // Reciprocals of the 1280x720 screen size.
        Near(new Vector4(1f / 1280, 1f / 720, 0, 0), mat.GetVector("_screenParam"));
        var dist = Pass<DistortionRenderPass>(cam, RenderPassID.RPID_DISTORTION);
        var rtt = Pass<RenderToTextureRenderPass>(cam, RenderPassID.RPID_RTT);
        Assert.True(dist.Initialized && rtt.Initialized);
        // One distortion user and one RTT reference, both taken by this component.
        Assert.Equal((1, 1), (dist._DistortionTotalCount, rtt._RenderToTextureRefCount));
        Assert.Same(rtt.RTOutput, Shader.GetGlobalTexture("_DistortionTexture"));

        // Disabling the only user releases both passes and restores the camera's full culling
        // mask.
        d.enabled = false;
        Assert.False(dist.Initialized || rtt.Initialized);
        Assert.Equal(-1, cam.cullingMask);
    }

    [Fact]
    public void NormalDepthRenderPass_CountedCappedAndSetsGlobals()
    {
        var cam = StartGame();
        // With a cap of 2, the third enable is refused and the count stays at 2.
        NormalDepthRenderPassSettings.AllowNormalDepthTotalCount = 2;
        Assert.True(NormalDepthRenderPass.EnableNormalDepthRenderPassFor(cam));
        Assert.True(NormalDepthRenderPass.EnableNormalDepthRenderPassFor(cam));
        Assert.False(NormalDepthRenderPass.EnableNormalDepthRenderPassFor(cam));
        var nd = Pass<NormalDepthRenderPass>(cam, RenderPassID.RPID_NORMALDEPTH);
        Assert.Equal(2, nd.NormalDepthTotalCount);
        Frames(2);
        var tex = Shader.GetGlobalTexture("_GlobalNormalDepthTex");
        // A quarter of the 1280x720 screen on each axis.
        Assert.Equal((320, 180), (tex.width, tex.height));
        Assert.NotSame(tex, RenderTexture.GetTemporary(320, 180, 16, RenderTextureFormat.ARGB32));   // still held for the shaders that read it
        // z is 18 - 0.3 = 17.7, and w is its reciprocal.
        Near(new Vector4(0.3f, 18f, 17.7f, 1f / 17.7f), Shader.GetGlobalVector("_NormalDepthCameraParams"));
        // The first disable only counts down from 2 to 1; the pass ends at the second.
        NormalDepthRenderPass.DisableNormalDepthRenderPassFor(cam);
        Assert.True(nd.Initialized);
        NormalDepthRenderPass.DisableNormalDepthRenderPassFor(cam);
        Assert.False(nd.Initialized);
    }

    [Theory, InlineData(0), InlineData(1)]
    public void PostProcessColorGrading_ChartOrMatrixByQuality(int quality)
    {
        var cam = StartGame();
        Assert.True(PostProcessRenderPass.EnablePostProcessRenderPassFor(cam));
        var chart = new Texture2D(1024, 32);
        var cg = new PostProcessColorGrading { ColorChart = chart, ColorMatrix1 = new Vector4(0, 0.5f, 0, 0) };
        // Added under the bloom/DOF/colour-grading id, the effect reads the RTT output.
        Assert.True(Pass<PostProcessRenderPass>(cam, RenderPassID.RPID_POSTPROCESS).AddPostEffects(PostProcessEffectID.PPEID_BLOOMDOFCG, cg));
        // Quality is set after adding, and the frames that follow apply it.
        cg.QualityLevel = quality;
        Frames(2);
        var mat = cg.MateralApply;
        Assert.Same(Pass<RenderToTextureRenderPass>(cam, RenderPassID.RPID_RTT).RTOutput, mat.mainTexture);
        // Quality 0 takes the chart path and leaves the matrix at zero; quality 1 binds no chart,
        // leaves _ScaleBias at zero and passes ColorMatrix1 through.
        Assert.Same(quality == 0 ? chart : null, mat.GetTexture("_ClutTex"));
        // For the 32-high chart: (32 - 1) / 32, 0.5 / 32, 32 and 1 / 32.
        Near(quality == 0 ? new Vector4(31f / 32, 0.5f / 32, 32, 1f / 32) : Vector4.zero, mat.GetVector("_ScaleBias"));
        Near(quality == 0 ? Vector4.zero : new Vector4(0, 0.5f, 0, 0), mat.GetVector("_ColorMatrix1"));
    }

    [Fact]
    public void FakePointLight_ParamsFromTransformAndCurve_AddsSHToItsProbes()
    {
        StartGame();
        // Probes at distances 1 and 1.5 from the light's final position (0, 1, 10), and one at
        // distance 10.
        LevelProbes(new Vector3(1, 1, 10), new Vector3(0, 1, 11.5f), new Vector3(0, 1, 20));
        var go = Inactive("Light");
        go.transform.position = new Vector3(0, 0, 10);
        go.transform.localScale = Vector3.one * 4;   // range 2 from the scale
        var fl = go.AddComponent<FakePointLight>();
        // The offset raises the light from (0, 0, 10) to the (0, 1, 10) asserted below.
        fl.offset = Vector3.up;
        fl.color = new Color(1, 0.5f, 0, 1);
        fl.intensityCurve = Linear(0, 1);           // intensity = time since level load
        go.SetActive(true);
        // One frame of 0.5 s puts the intensity curve at 0.5.
        Frames(1, 0.5f);
        Near(new Vector3(0, 1, 10), fl.Position);
        Assert.Equal((2f, 0.5f), (fl.Range, fl.Intensity));
        // Probes 0 and 1 lie within range 2; probe 2 does not.
        Assert.Equal(new[] { 0, 1 }, fl.lightProbes.OrderBy(i => i));
        // Probe 0, 1 away: Y00 * colour * intensity * 4 (probe scale) * falloff 1/(1 + 1/4) * 2 * 2.956793.
        float red = 0.2820948f * 0.5f * 4f * 0.8f * 2f * 2.956793f;
        // Coefficient 0 of probe 0 is baked at 1 and gains the full red share.
        Assert.Equal(1 + red, Probe(0)[0], 3);
        // Coefficient 1 is baked at 1.01 and gains half that share, matching green 0.5.
        Assert.Equal(1.01f + red * 0.5f, Probe(0)[1], 3);
        // Probe 2, 10 away, keeps its baked values.
        Assert.Equal(Baked(1), Probe(2));
    }

    /// <summary>
    /// Reads the six depth and stencil properties in a fixed order, so two states compare as int
    /// arrays.
    /// </summary>
    static int[] Stencil(Material m) =>
        new[] { "_ZComp", "_StencilCompFront", "_StencilPassFrontOp", "_StencilZFailFrontOp", "_StencilPassBackOp", "_StencilZFailBackOp" }.Select(m.GetInt).ToArray();

    [Fact]
    public void FakePointLight_RealLightStencilForCameraInsideThenOutside()
    {
        var cam = StartGame();
        // With bRealLight on, the light's own material receives the depth and stencil state, the
        // light position and the colour.
        FakePointLightSettings.bRealLight = true;
        var go = Box("Light", new Vector3(0, 0, 1));
        go.transform.localScale = Vector3.one * 3;   // radius 1.5: the camera, 1 away, is inside
        var fl = go.AddComponent<FakePointLight>();
        fl.range = 4;
        fl.color = Color.white;
        fl.intensityCurve = Linear(0.5f, 0.5f);
        go.SetActive(true);
        Frames(1);
        var mat = go.GetComponent<Renderer>().material;
        // The state for a camera inside the light's volume.
        Assert.Equal(new[] { 8, 8, 0, 7, 0, 6 }, Stencil(mat));
        Near(new Vector4(0, 0, -1, 0.25f), mat.GetVector("_LightPosVS"));   // camera space looks down -z
        // White colour, with the intensity 0.5 in w.
        Near(new Vector4(1, 1, 1, 0.5f), mat.GetVector("_LightColor"));
        cam.transform.position = new Vector3(0, 0, -5);
        Frames(1);
        // 6 from the light's centre, outside radius 1.5: the depth compare changes, and the front
        // and back operation values are set the other way round.
        Assert.Equal(new[] { 4, 8, 6, 0, 7, 0 }, Stencil(mat));
    }

    [Fact]
    public void LightProbeMgrProxy_LightsTheLevelsProbesOnceAFrameAndResetsThem()
    {
        StartGame();
        var proxy = LevelProbes(new Vector3(0, 0, 10), new Vector3(3, 0, 10), new Vector3(-3, 0, 10), new Vector3(10, 0, 10));
        // A, at x -2 with range 2.5, reaches probe 0 (2 away) and probe 2 (1 away); B, at x 2,
        // reaches probes 0 and 1. Probe 3 is 12 from A and 8 from B.
        var a = PointLight("A", new Vector3(-2, 0, 10), 2.5f);
        var b = PointLight("B", new Vector3(2, 0, 10), 2.5f);
        // The values after three frames equal a single contribution from each light, so lighting
        // does not pile up from frame to frame.
        Frames(3);
        Assert.Equal(new[] { 0, 2 }, a.lightProbes.OrderBy(i => i));
        Assert.Equal(new[] { 0, 1 }, b.lightProbes.OrderBy(i => i));
        // Y00 * intensity 4 * falloff 1/(1 + d²/6.25) * 2 * 2.956793: probe 0, 2 away from both lights, gets both once.
        float sh = 0.2820948f * 4f * 2f * 2.956793f;
        // Probe 0 is 2 from each light: 1 + 4 / 6.25 = 1.64, counted twice.
        Assert.Equal(1 + 2 * sh / 1.64f, Probe(0)[0], 3);
        // Probe 1 is 1 from B only: 1 + 1 / 6.25 = 1.16.
        Assert.Equal(1 + sh / 1.16f, Probe(1)[0], 3);
        Assert.Equal(Baked(1), Probe(3));   // out of range
        // Removing the proxy restores every baked coefficient and empties the lights' probe lists
        // within two frames.
        UnityEngine.Object.Destroy(proxy.gameObject);
        Frames(2);
        Assert.Equal(Baked(4), LightmapSettings.lightProbes.coefficients);
        Assert.Empty(a.lightProbes);
        // A level with no probes: the level does not start, and the lights collect and add nothing.
        LightmapSettings.lightProbes = null;
        LightProbesSPVoxel sp = null;
        // With no probes, the level start reports false.
        Assert.False(LightProbesManager.OnLevelStart(ref sp));
        Frames(1);
        Assert.Empty(a.lightProbes);
    }

    [Fact]
    public void ProbePartition_AnswersProbesWithinRadiusAcrossVoxels()
    {
        // Voxel size 2; probes 0 to 3 lie on the x axis at -0.5, 0.5, 1.9 and 2.1.
        var sp = LevelProbes(new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(1.9f, 0, 0), new Vector3(2.1f, 0, 0),
                             new Vector3(0, 0, -3.9f), new Vector3(5, 5, 5)).sp;
        Frames(1);
        var result = new List<int> { 99 };
        // From the origin with radius 2, the probes 0.5, 0.5 and 1.9 away are found, while those
        // 2.1 and 3.9 away and the far probe are not; the existing 99 stays, as results are
        // appended.
        Assert.True(sp.GetLightProbes(Vector3.zero, 2f, ref result));   // appends
        Assert.Equal(new[] { 0, 1, 2, 99 }, result.OrderBy(i => i));
        // When passed as null, the list is created by the call.
        result = null;
        Assert.True(sp.GetLightProbes(new Vector3(0, 0, -2), 2f, ref result));
        // Only probe 4, 1.9 away, is found; probes 0 and 1 are about 2.06 away.
        Assert.Equal(new[] { 4 }, result);
        // Nothing lies within 1 of (20, 0, 0), so the call returns false.
        Assert.False(sp.GetLightProbes(new Vector3(20, 0, 0), 1f, ref result));
    }

    [Fact]
    public void LightStreakOcclusion_FacesCameraFadesOffScreenAndBack()
    {
        StartGame();
        var go = Box("Streak", new Vector3(0, 0, 10));
        go.transform.localScale = Vector3.one * 40;
        go.AddComponent<LightStreakOcclusion>().fadeTime = 0.5f;
        go.SetActive(true);
        Frames(3);
        // Facing the camera means forward points back along -z.
        Near(new Vector3(0, 0, -1), go.transform.forward);
        Near(Vector3.one * 40, go.transform.localScale);
        go.transform.position = new Vector3(11, 0, 10);   // centre off screen, the streak still in view
        // 30 frames cover the 0.5 s fade down to zero, and likewise the fade back up to 40 after
        // the move back.
        Frames(30);
        Near(Vector3.zero, go.transform.localScale);
        go.transform.position = new Vector3(0, 0, 10);
        Frames(30);
        Near(Vector3.one * 40, go.transform.localScale);
    }

    [Fact]
    public void LightStreakOcclusion_OccluderOnItsLayerHidesTheStreak()
    {
        StartGame();
        var go = Box("Streak", new Vector3(0, 0, 10));
        go.transform.localScale = Vector3.one * 4;
        go.AddComponent<LightStreakOcclusion>();
        go.SetActive(true);
        var wall = new GameObject("Wall");
        // A 3x3x1 collider that the cases below move and put on different layers.
        wall.transform.localScale = new Vector3(3, 3, 1);
        wall.AddComponent<Collider>();
        // Only a wall on the LightStreakOccluder layer, between the camera and the streak and
        // within reach, hides it; every case gets 30 frames to fade to its expected scale.
        foreach (var (position, layer, hides) in new[] {
            (new Vector3(0, 0, 5), "LightStreakOccluder", true),
            (new Vector3(5, 0, 5), "LightStreakOccluder", false),      // moved out of the ray
            (new Vector3(0, 0, 5), "Default", false),
            (new Vector3(0, 0, 15), "LightStreakOccluder", false),     // behind the streak
            (new Vector3(0, 0, -600), "LightStreakOccluder", false) }) // behind the camera, out of reach
        {
            wall.transform.position = position;
            wall.layer = LayerMask.NameToLayer(layer);
            Frames(30);
            Near(hides ? Vector3.zero : Vector3.one * 4, go.transform.localScale);
        }
    }

    [Fact]
    public void LightStreakEyeDependent_ScalesByReflectedLightSeenFromEye()
    {
        var cam = StartGame();
        var go = Inactive("Streak", new GameObject("Surface").transform);   // normal -up: light reflected to (0.6, 0.8, 0)
        go.transform.localScale = Vector3.one * 2;
        var s = go.AddComponent<LightStreakEyeDependent>();
        s.lightDirX = 0.6f;
        s.lightDirY = -0.8f;
        go.SetActive(true);
        // 10 along the reflected direction: the dot is 1, giving full scale 2 and a forward along
        // the reflection.
        cam.transform.position = new Vector3(6, 8, 0);
        Frames(1);
        Near(Vector3.one * 2, go.transform.localScale);
        Near(new Vector3(0.6f, 0.8f, 0), go.transform.forward);
        cam.transform.position = new Vector3(0, 10, 0);   // dot 0.8: scale 0.8^3
        Frames(1);
        Near(Vector3.one * 2 * 0.512f, go.transform.localScale);
        // The camera is 10 from the origin: (0.6 * 0 + 0.8 * 1.25) / 10 = 0.1.
        cam.transform.position = new Vector3(0, 1.25f, 9.9216f);   // dot 0.1: below 0.2, none
        Frames(1);
        Near(Vector3.zero, go.transform.localScale);
    }

    [Fact]
    public void FrustumCulling_ProxyChildCullsParentRendererByCamera()
    {
        var cam = StartGame();
        var go = Box("Tree", new Vector3(0, 0, 10));
        // After waking, a child named Tree_FCProxy with a FrustumCulling component appears at the
        // parent's position.
        go.AddComponent<FrustumCullingProxy>();
        go.SetActive(true);
        Frames(2);
        var proxy = go.transform.Find("Tree_FCProxy");
        Assert.NotNull(proxy.GetComponent<FrustumCulling>());
        Near(go.transform.position, proxy.position);
        var r = go.GetComponent<Renderer>();
        Assert.True(r.enabled);
        // Turned 180 degrees, the camera faces away from the tree at z 10, and the tree's renderer
        // is switched off.
        cam.transform.rotation = Quaternion.Euler(0, 180, 0);
        Frames(1);
        Assert.False(r.enabled);
        cam.transform.rotation = Quaternion.identity;
        // Once the camera faces the tree again, the renderer is back on within two frames.
        Frames(2);
        Assert.True(r.enabled);
    }

    [Theory]
    [InlineData(QUALITYLEVEL.QL_ULTRA, 300, "1111111", 0, 8f)]
    [InlineData(QUALITYLEVEL.QL_HIGH, 250, "1111110", 0, 8f)]
    [InlineData(QUALITYLEVEL.QL_MEDIUM, 200, "1101000", 1, 0f)]
    [InlineData(QUALITYLEVEL.QL_LOW, 150, "0000000", 1, 0f)]
    public void GameQualitySettings_SetQualityForEachLevel(QUALITYLEVEL level, int lod, string flags, int colorGrading, float shadow)
    {
        // A different level is set first, so each case reaches its level from another one.
        SetQuality(level == QUALITYLEVEL.QL_LOW ? QUALITYLEVEL.QL_HIGH : QUALITYLEVEL.QL_LOW);
        SetQuality(level);
        Assert.Equal(level, Quality);
        // The shader LOD goes to both the setting and the global value, alongside colour-grading
        // quality and shadow distance.
        Assert.Equal((lod, lod, colorGrading, shadow), (shaderLod, Shader.globalMaximumLOD, iColorGradingQuality, QualitySettings.shadowDistance));
        // Flags in order: post effect, bloom, DOF, radial blur, screen distortion, shadow, distort
        // effect; MEDIUM's 1101000 keeps post effect, bloom and radial blur.
        Assert.Equal(flags, string.Concat(new[] { bHasPostEffect, bHasBloom, bHasDof, bHasRadialBlur, bHasScreenDistortion, bShadow, bHasDistortEffect }.Select(b => b ? '1' : '0')));
    }

    [Fact]
    public void GameQualitySettings_FirstSetQualityAppliesTheDefaultLevel()
    {
        typeof(GameQualitySettings).GetField("bInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);   // a new start
        Quality = QUALITYLEVEL.QL_ULTRA;
        Shader.globalMaximumLOD = 100;
        // Quality already reads ULTRA and the global LOD is 100, yet the first call after the
        // reset must still apply LOD 300 and shadow distance 8.
        SetQuality(QUALITYLEVEL.QL_ULTRA);
        Assert.Equal((300, 8f), (Shader.globalMaximumLOD, QualitySettings.shadowDistance));
    }

    static Transform Animate(SimpleAnimate.SimpleAnimateType type, Vector3 speed)
    {
        var go = Inactive(type.ToString());
        // Starts 1 along x; the position offsets below are added to it.
        go.transform.localPosition = Vector3.right;
        var a = go.AddComponent<SimpleAnimate>();
        a.animType = type;
        a.speed = speed;
        go.SetActive(true);
        return go.transform;
    }

    [Fact]
    public void SimpleAnimate_TriangleWaveAndDegreesPerSecond()
    {
        var move = Animate(SimpleAnimate.SimpleAnimateType.TRANSLATION, new Vector3(1, 2, 0));
        var grow = Animate(SimpleAnimate.SimpleAnimateType.SCALE, new Vector3(1, 0, 0));
        var turn = Animate(SimpleAnimate.SimpleAnimateType.ROTATION, new Vector3(0, 90, 0));
        Frames(3, 0.1f);   // 0.3 of the 1 s cycle: rising
        // Position is (1, 0, 0) + (1, 2, 0) * 0.3; scale starts at one and gains 1 * 0.3 on x.
        Near(new Vector3(1.3f, 0.6f, 0), move.localPosition);
        Near(new Vector3(1.3f, 1, 1), grow.localScale);
        Frames(5, 0.1f);   // 0.8: falling
        // 0.8 of the cycle is 0.2 from its end: (1, 0, 0) + (1, 2, 0) * 0.2.
        Near(new Vector3(1.2f, 0.4f, 0), move.localPosition);
        Near(new Vector3(1.2f, 1, 1), grow.localScale);
        Frames(2, 0.1f);
        Near(Vector3.right, turn.forward);   // 90 degrees in 1 s
        Frames(1, 2.3f);   // a frame longer than the cycle keeps the phase: 0.3
        // Total time 1.0 + 2.3 = 3.3 s gives phase 0.3, the same position as at 0.3 s.
        Near(new Vector3(1.3f, 0.6f, 0), move.localPosition);
    }

    [Fact]
    public void ImageEffects_SetValuesAndBlitOnRenderImage()
    {
        var cam = StartGame();
        var go = cam.gameObject;
        // Deactivated so the three effects are configured before they wake.
        go.SetActive(false);
        var lut = new Texture2D(1024, 32);
        var cg = go.AddComponent<ColorGrading_MOGO2>();
        cg.lut = lut;
        var blur = go.AddComponent<MOGO2_RadialBlur>();
        blur.BlurRadiusX = 8;
        blur.FocusPositionX = 0.25f;
        var blur2 = go.AddComponent<RadialBlur_MOGO2>();
        blur2.BlurRadiusY = 6;
        blur2.FocusPositionY = 0.75f;
        go.SetActive(true);
        Frames(1);
        var mats = new[] { Field<Material>(cg, "apply"), Field<Material>(blur, "apply"), Field<Material>(blur2, "apply") };
        // For the 32-high LUT: 31/32, two values of 1/64 and 32, laid out differently from the
        // bloom's _ScaleBias.
        Near(new Vector4(31f / 32, 1f / 64, 1f / 64, 32), mats[0].GetVector("_ScaleBias"));
        Assert.Same(lut, mats[0].GetTexture("_ClutTex"));
        // The set radius over the screen size, 8/1280; the unset axis reads as 5 and the unset
        // focus as 0.5, here and in the next pair.
        Near(new Vector4(8f / 1280, 5f / 720, 0, 0), mats[1].GetVector("_BlurRadius4"));
        Near(new Vector4(0.25f, 0.5f, 0, 0), mats[1].GetVector("_FocusPosition"));
        Near(new Vector4(5f / 1280, 6f / 720, 0, 0), mats[2].GetVector("_BlurRadius4"));
        Near(new Vector4(0.5f, 0.75f, 0, 0), mats[2].GetVector("_FocusPosition"));
        // Blitted in a chain: each read a different source.
        Assert.Equal(3, mats.Select(m => m.mainTexture).Where(t => t != null).Distinct().Count());
        // Without a LUT the colour grading turns itself off.
        Assert.False(new GameObject("Other").AddComponent<ColorGrading_MOGO2>().enabled);
    }

    [Fact]
    public void InvisibleHide_RendererFollowsScaledBoundsInFrustum()
    {
        StartGame();
        var go = Box("Wall", new Vector3(0, 8, 10));
        go.transform.localScale = new Vector3(1, 5, 1);   // box y 3..13 reaches into view, scaled y 7.75..8.25 does not
        go.AddComponent<InvisibleHide>();
        go.SetActive(true);
        var r = go.GetComponent<Renderer>();
        // Frames of 0.25 s; at y 8 the scaled bounds are out of view, so the renderer is off.
        Frames(1, 0.25f);
        Assert.False(r.enabled);
        // At y 0 the object is in view and the renderer comes back on.
        go.transform.position = new Vector3(0, 0, 10);
        Frames(1, 0.25f);
        Assert.True(r.enabled);
    }

    [Fact]
    public void RenderPasses_SharedPassesStayUntilTheirLastUserLeaves()
    {
        var cam = StartGame();
        var bloom = Bloom(cam);
        var a = Explosion("A");
        var b = Explosion("B");
        a.gameObject.SetActive(true);
        b.gameObject.SetActive(true);
        Frames(1);
        var rtt = Pass<RenderToTextureRenderPass>(cam, RenderPassID.RPID_RTT);
        var dist = Pass<DistortionRenderPass>(cam, RenderPassID.RPID_DISTORTION);
        int layer = 1 << LayerMask.NameToLayer("DistortionLayer");
        // RTT counts the bloom and both explosions; distortion counts the two explosions.
        Assert.Equal((3, 2), (rtt._RenderToTextureRefCount, dist._DistortionTotalCount));
        Assert.Equal(0, rtt.RTCameraLayerMask & layer);   // the scene texture leaves the distortion layer out
        a.enabled = false;
        // With one explosion left, the distortion pass stays up with a count of 1.
        Assert.True(dist.Initialized);
        Assert.Equal((2, 1), (rtt._RenderToTextureRefCount, dist._DistortionTotalCount));
        b.enabled = false;
        // Once the last explosion is gone, the distortion pass ends, and the RTT, still held by
        // the bloom, draws the distortion layer again.
        Assert.False(dist.Initialized);
        Assert.True(rtt.Initialized);
        Assert.Equal(layer, rtt.RTCameraLayerMask & layer);
        // The camera itself still draws nothing while the RTT camera is in use.
        Assert.Equal(0, cam.cullingMask);
        DistortionRenderPass.DisableDistortionRenderPassFor(cam);   // once more: no distortion pass is left to count down
        // The counts are the same (1, 0) as after the last explosion left.
        Assert.Equal((1, 0), (rtt._RenderToTextureRefCount, dist._DistortionTotalCount));
        Assert.True(rtt.Initialized);
        bloom.enabled = false;
        // The bloom was the last RTT user.
        Assert.False(rtt.Initialized);
        Assert.Equal(-1, cam.cullingMask);
    }

    [Fact]
    public void RenderPasses_SecondCameraUsesTheResidentPassCameras()
    {
        var cam = StartGame();
        var second = new GameObject("Second").AddComponent<Camera>();
        foreach (var c in new[] { cam, second })
        {
            // Each camera enables both passes.
            Assert.True(DistortionRenderPass.EnableDistortionRenderPassFor(c));
            Assert.True(NormalDepthRenderPass.EnableNormalDepthRenderPassFor(c));
        }
        Frames(2);
        // The second camera's passes draw with the single DistortCamera and NormalDepthCamera
        // objects, found by name.
        Assert.Same(GameObject.Find("DistortCamera").GetComponent<Camera>(), Pass<DistortionRenderPass>(second, RenderPassID.RPID_DISTORTION).RTCamera);
        Assert.Same(GameObject.Find("NormalDepthCamera").GetComponent<Camera>(), Pass<NormalDepthRenderPass>(second, RenderPassID.RPID_NORMALDEPTH).RTCamera);
    }

    [Fact]
    public void DistortionRenderPass_Version1_DownscaledTextureHeldUntilTheNextFrame()
    {
        // Version 1 is set before the game starts.
        DistortionRenderPassSettings.UseVersion = 1;
        var cam = StartGame();
        Assert.True(DistortionRenderPass.EnableDistortionRenderPassFor(cam));
        Frames(2);
        var tex = (RenderTexture)Shader.GetGlobalTexture("_DistortionTexture");
        // A quarter of the screen on each axis.
        Assert.Equal((320, 180), (tex.width, tex.height));
        // While the texture is held, the pool hands out a different texture for the same request.
        Assert.NotSame(tex, RenderTexture.GetTemporary(320, 180, 0, tex.format));
        DistortionRenderPass.DisableDistortionRenderPassFor(cam);
        Assert.Same(tex, RenderTexture.GetTemporary(320, 180, 0, tex.format));   // back in the pool, not destroyed
    }

    [Fact]
    public void RenderPassPipeline_RunsPassesInIdOrder()
    {
        var cam = StartGame();
        Bloom(cam);                          // post-process added before the distortion
        Explosion("X").gameObject.SetActive(true);
        Frames(2);
        var rtt = Pass<RenderToTextureRenderPass>(cam, RenderPassID.RPID_RTT);
        // The distortion pass read the RTT output as its input texture.
        Assert.Same(rtt.RTOutput, Shader.GetGlobalTexture("_DistortionTexture"));
        // RTT, then the distortion of its scene texture, then the post effects on the distorted scene.
        Assert.Same(Pass<DistortionRenderPass>(cam, RenderPassID.RPID_DISTORTION).RTOutput, BloomEffect(cam).RTInput);
    }

    [Fact]
    public void LutAndMatrixPaths_BloomAndColorGradingByQuality()
    {
        var cam = StartGame();
        var chart = new Texture2D(256, 16);
        // Quality 0 with a 256x16 chart takes the chart path.
        Bloom(cam, b => { b.CGQualityLevel = 0; b.ColorChart2D = chart; });
        Frames(2);
        var fx = BloomEffect(cam);
        Assert.Same(chart, fx.MateralApply.GetTexture("_ClutTex"));
        // For the 16-high chart: 15/16, 0.5/16, 16 and 1/16; the matrix stays at zero.
        Near(new Vector4(15f / 16, 0.5f / 16, 16, 1f / 16), fx.MateralApply.GetVector("_ScaleBias"));
        Near(Vector4.zero, fx.MateralApply.GetVector("_ColorMatrix0"));

        var go = Inactive("EffectCamera");
        var cg = go.AddComponent<ColorGrading_MOGO2>();
        cg.lut = chart;
        // On ColorGrading_MOGO2, Quality 0 takes the matrix path: the matrix is set and no LUT is
        // bound, even though one is assigned.
        cg.Quality = 0;
        cg.colorMatrix2 = new Vector4(0, 0, 0.5f, 0);
        go.SetActive(true);
        Frames(1);
        var mat = Field<Material>(cg, "apply");
        Near(cg.colorMatrix2, mat.GetVector("_ColorMatrix2"));
        Assert.Null(mat.GetTexture("_ClutTex"));
    }
}
