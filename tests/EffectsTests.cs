/*
 * Builds small scenes for the effect components and checks what they do over time. Objects are
 * made inactive, given components whose public fields are set first, then activated, so the
 * components' start-up code sees those fields. Frames are then stepped with a fixed delta. Results
 * are read from transforms, renderer materials and shader globals, and from whether the object
 * still exists. Most expected numbers are elapsed time times a speed or rate; e.g. Frames(2, 0.5f)
 * is one second.
 */
using Game.Extend.Effect;
using Game.Extend.animation;
using UnityEngine;
using Xunit;
using FxDelay = XG.Game.Utils.Component.ForEffect.EffectDelay;
using FxMove = XG.Game.Utils.Component.ForEffect.EffectMove;
using FxRotation = XG.Game.Utils.Component.ForEffect.EffectRotation;
using FxUV = XG.Game.Utils.Component.ForEffect.EffectUV;

// Effect components put on objects as a prefab gives them, run by stepping frames.
public class EffectsTests : SceneTest
{
    /// <summary>
    /// Closeness is left to the == of the vector types; on failure the message shows both values.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"expected {expected:F3}, got {actual}");
    static void Near(Vector2 expected, Vector2 actual) => Assert.True(expected == actual, $"expected ({expected.x}, {expected.y}), got ({actual.x}, {actual.y})");

    /// <summary>
    /// Each call gives a new material with its own 4x4 texture, so a check can tell whether a
    /// component swapped the texture or touched another material.
    /// </summary>
    static Material Mat(string name = "m") => new Material(Shader.Find("Test/" + name)) { name = name, mainTexture = new Texture2D(4, 4) };

    static GameObject Child(GameObject parent, string name = "child")
    {
        var c = new GameObject(name);
        c.transform.SetParent(parent.transform, false);
        return c;
    }

    /// <summary>
    /// An existing renderer of the type is reused, but its shared material is always replaced, with
    /// m or a fresh Mat.
    /// </summary>
    static T Renderer<T>(GameObject go, Material m = null) where T : Renderer
    {
        var r = go.GetComponent<T>() ?? go.AddComponent<T>();
        r.sharedMaterial = m ?? Mat();
        return r;
    }

    [Fact]
    public void EffectMono_DestroyedAfterLifeTime()
    {
        // A 0.5 s lifetime: 4 frames of 0.1 s leave it alive at 0.4 s, and 2 more destroy it by
        // 0.6 s.
        var go = Inactive("fx");
        go.AddComponent<EffectMono>().LifeTime = 0.5f;
        go.SetActive(true);
        Frames(4, 0.1f);
        Assert.True(go);
        Frames(2, 0.1f);
        Assert.False(go);
    }

    // LifeTime 0: the longest playing particle system (duration + startLifetime) or animation clip.
    [Theory]
    [InlineData(true, 3.5f)]
    [InlineData(false, 3f)]
    public void EffectMono_LifeTimeFromPlayingParticlesOrAnimation(bool particlesPlay, float life)
    {
        var go = Inactive("fx");
        go.AddComponent<EffectMono>();
        var ps = Child(go, "ps").AddComponent<ParticleSystem>();
        ps.duration = 2f; ps.startLifetime = 1.5f; ps.playOnAwake = particlesPlay;
        Child(go, "anim").AddComponent<Animation>().clip = new AnimationClip { length = 3f };
        go.SetActive(true);
        // life * 10 - 1 frames stop just short of the lifetime. With particles playing the
        // lifetime is 2 + 1.5 = 3.5 s, so it is alive after 34 frames and gone 2 later. Without
        // them the 3 s clip decides: 29 frames alive, then 2 more.
        Frames((int)(life * 10) - 1, 0.1f);
        Assert.True(go);
        Frames(2, 0.1f);
        Assert.False(go);
    }

    [Theory]
    [InlineData(true, 1, -1f)]
    [InlineData(true, 0, 1f)]
    public void EffectMono_MirrorForLauncher1_LoopStays(bool mirror, int force, float scaleX)
    {
        // Only the launcher value changes the result: 1 mirrors x to -1 and 0 leaves it at 1;
        // isLoop keeps the effect alive after 5 s.
        var go = Inactive("fx");
        var m = go.AddComponent<EffectMono>();
        m.isLoop = true; m.isNeedMirror = mirror; m.launcherForce = (byte)force;
        go.SetActive(true);
        Frames(50, 0.1f);
        Assert.True(go);
        Assert.Equal(scaleX, go.transform.localScale.x);
    }

    [Theory]
    [InlineData(typeof(Delay), 0.5f)]
    [InlineData(typeof(global::EffectTool), 0.5f)]
    [InlineData(typeof(global::EffectTool), 0f)]
    [InlineData(typeof(FxDelay), 0.5f)]
    public void ChildrenActivatedAfterDelay(Type type, float delay)
    {
        // The four delay types share only the delayTime field name, so it is set by reflection.
        // Even with delay 0 the child is hidden right after activation and shows within 4 frames.
        // With 0.5 s it is hidden at 0.4 s and shown at 0.6 s.
        var go = Inactive("fx");
        var child = Child(go);
        type.GetField("delayTime").SetValue(go.AddComponent(type), delay);
        go.SetActive(true);
        Assert.False(child.activeSelf);
        Frames(4, 0.1f);
        Assert.Equal(delay == 0f, child.activeSelf);
        Frames(2, 0.1f);
        Assert.True(child.activeSelf);
    }

    [Fact]
    public void Delay_CancelledOnDisable_RearmedOnEnable()
    {
        var go = Inactive("fx");
        var child = Child(go);
        var d = go.AddComponent<Delay>();
        d.delayTime = 0.5f;
        go.SetActive(true);
        // 0.3 s of the 0.5 s delay pass before it is disabled.
        Frames(3, 0.1f);
        d.enabled = false;           // the pending activation is cancelled
        Frames(5, 0.1f);
        Assert.False(child.activeSelf);
        d.enabled = true;            // a new delay starts now
        // 0.4 s after re-enabling, the child is still hidden; 0.6 s shows it, so the delay
        // restarted rather than resumed.
        Frames(4, 0.1f);
        Assert.False(child.activeSelf);
        Frames(2, 0.1f);
        Assert.True(child.activeSelf);
        go.SetActive(false);         // a pooled effect shown again hides its children for the delay again
        go.SetActive(true);
        Assert.False(child.activeSelf);
        Frames(6, 0.1f);
        Assert.True(child.activeSelf);
    }

    [Fact]
    public void EffectDelay_RestartAndStop()
    {
        // A 0.3 s delay shows the child after 0.4 s. restart hides it at once and counts from zero
        // again, so it is still hidden 0.2 s later and shows 0.4 s later.
        var go = Inactive("fx");
        var child = Child(go);
        var d = go.AddComponent<FxDelay>();
        d.delayTime = 0.3f;
        go.SetActive(true);
        Frames(4, 0.1f);
        Assert.True(child.activeSelf);
        d.stop();
        Assert.False(d.activeTool);
        d.restart();
        Assert.True(d.activeTool);
        Assert.False(child.activeSelf);
        Frames(2, 0.1f);
        Assert.False(child.activeSelf);
        Frames(2, 0.1f);
        Assert.True(child.activeSelf);
    }

    [Fact]
    public void EffectMove_Rotation_UV()
    {
        // Two 0.5 s frames make one second. mover, turned 90 degrees around y, moves one unit
        // along its own x, which points to world -z. worldMover moves along world x and rot turns
        // 45 degrees. The UV offset becomes 0.25 + 0.5 = 0.75 in x and -1 in y.
        var mover = Inactive("move");
        mover.transform.rotation = Quaternion.Euler(0, 90, 0);
        mover.AddComponent<FxMove>().translationValue = new Vector3(1, 0, 0);
        var worldMover = Inactive("worldMove");
        worldMover.transform.rotation = Quaternion.Euler(0, 90, 0);
        var wm = worldMover.AddComponent<FxMove>();
        wm.translationValue = new Vector3(1, 0, 0); wm.worldSpace = true;
        var rot = Inactive("rot");
        rot.AddComponent<FxRotation>().rotationValue = new Vector3(0, 45, 0);
        var uvGo = Inactive("uv");
        var mat = Renderer<MeshRenderer>(uvGo).sharedMaterial;
        var uv = uvGo.AddComponent<FxUV>();
        uv.scrollStartX = 0.25f; uv.scrollSpeedX = 0.5f; uv.scrollSpeedY = -1f;
        foreach (var go in new[] { mover, worldMover, rot, uvGo }) go.SetActive(true);

        Frames(2, 0.5f);
        Near(new Vector3(0, 0, -1), mover.transform.position);
        Near(new Vector3(1, 0, 0), worldMover.transform.position);
        Near(new Vector3(0, 45, 0), rot.transform.eulerAngles);
        Near(new Vector2(0.75f, -1f), mat.mainTextureOffset);
        // Disabling writes the start offset back: scrollStartX in x and 0 in y.
        uv.enabled = false;
        Near(new Vector2(0.25f, 0f), mat.mainTextureOffset);
    }

    // Offsets wrap back by 10 once past +-10; restart goes back to the start values.
    [Theory]
    [InlineData(9.9f, 1f, 0.1f)]
    public void EffectUV_WrapsPast10_RestartResets(float start, float speed, float wrapped)
    {
        // 9.9 + 1 * 0.2 = 10.1 passes 10 and wraps to 0.1; after restart, one 0.05 s frame gives
        // 9.9 + 0.05 = 9.95.
        var go = Inactive("uv");
        var mat = Renderer<MeshRenderer>(go).sharedMaterial;
        var uv = go.AddComponent<FxUV>();
        uv.scrollStartX = start; uv.scrollSpeedX = speed;
        go.SetActive(true);
        Frames(2, 0.1f);
        Assert.Equal(wrapped, mat.mainTextureOffset.x, 3);
        uv.restart();
        Frames(1, 0.05f);
        Assert.Equal(start + speed * 0.05f, mat.mainTextureOffset.x, 3);
    }

    [Fact]
    public void TextureOffsetsAndScales_FrameByFrame()
    {
        // The 4x2 sheet at 10 fps gives frame n a scale of (0.25, 0.5) and an x offset of n % 4 *
        // 0.25. Its y offset is 0.5 in the first row and 0 in the second, so frame 1 is (0.25,
        // 0.5) and frame 6 is (0.5, 0). The scroll moves at (1, 0.5) per second: (0.1, 0.05) after
        // 0.1 s and (0.6, 0.3) after 0.6 s.
        var sheet = Inactive("sheet");
        var sheetR = Renderer<MeshRenderer>(sheet);
        var a = sheet.AddComponent<AnimatedTextureUVEx>();
        a.uvAnimationTileX = 4; a.uvAnimationTileY = 2; a.frameMax = 8; a.framesPerSecond = 10;
        var tex = new Texture2D(8, 8);
        var anim = Inactive("uvAnim");
        var shared = Mat();
        Renderer<MeshRenderer>(anim, shared);
        var other = Inactive("uvAnim2");                      // a second one on the same material, started later
        Renderer<MeshRenderer>(other, shared);
        var t2 = other.AddComponent<TextureUVAnimation>();
        t2.mTex = tex; t2.mTilingsX = 2; t2.mTilingsY = 2; t2.changeInterval = 0.1f; t2.mStartTime = 0.3f;
        var t = anim.AddComponent<TextureUVAnimation>();
        t.mTex = tex; t.mTilingsX = 2; t.mTilingsY = 2; t.changeInterval = 0.1f;
        var scroll = Inactive("scroll");
        var scrollR = Renderer<MeshRenderer>(scroll);
        scroll.AddComponent<ScrollBehaviour>().uvAnimationRate = new Vector2(1f, 0.5f);
        foreach (var go in new[] { sheet, anim, scroll, other }) go.SetActive(true);
        // The per-renderer material is taken once after activation, and the later checks read this
        // same instance.
        var animMat = anim.GetComponent<MeshRenderer>().material;

        Assert.False(anim.GetComponent<MeshRenderer>().enabled);   // hidden until the start time
        Frames(1, 0.1f);
        Near(new Vector2(0.25f, 0.5f), sheetR.material.GetTextureOffset("_MainTex"));   // frame 1
        Near(new Vector2(0.25f, 0.5f), sheetR.material.GetTextureScale("_MainTex"));
        Near(new Vector2(0.1f, 0.05f), scrollR.materials[0].GetTextureOffset("_MainTex"));
        Frames(3, 0.1f);
        Assert.True(anim.GetComponent<MeshRenderer>().enabled);
        Assert.Same(tex, animMat.mainTexture);
        Near(new Vector2(0.5f, 0.5f), animMat.GetTextureScale("_MainTex"));
        Near(new Vector2(0.5f, 0.5f), animMat.GetTextureOffset("_MainTex"));            // frame 1 of 2x2
        Near(new Vector2(0f, 0.5f), other.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex"));   // still frame 0
        // Both TextureUVAnimation objects work on their own material copies, so the shared
        // material keeps a zero offset and its own texture.
        Near(Vector2.zero, shared.GetTextureOffset("_MainTex"));
        Assert.NotSame(tex, shared.mainTexture);
        Frames(2, 0.1f);
        Near(new Vector2(0.5f, 0f), sheetR.material.GetTextureOffset("_MainTex"));      // frame 6: column 2, row 1
        Near(new Vector2(0.6f, 0.3f), scrollR.materials[0].GetTextureOffset("_MainTex"));
        Frames(6, 0.1f);
        Assert.False(anim);                                                             // one loop of 4 frames done
    }

    [Theory]
    [InlineData(true, 0f, 0f)]
    [InlineData(false, 0.25f, 0.5f)]
    public void AnimatedTextureUVEx_PlayOnceHides_LoopWraps(bool once, float scaleX, float scaleY)
    {
        // Nine 0.1 s steps pass a frameMax of 8. Played once, the scale drops to zero to hide the
        // sheet; looping, it keeps (0.25, 0.5).
        var go = Inactive("sheet");
        var r = Renderer<MeshRenderer>(go);
        var a = go.AddComponent<AnimatedTextureUVEx>();
        a.isPlayOnce = once; a.uvAnimationTileX = 4; a.uvAnimationTileY = 2; a.frameMax = 8;
        go.SetActive(true);
        Frames(9, 0.1f);
        Near(new Vector2(scaleX, scaleY), r.material.GetTextureScale("_MainTex"));
        if (!once) Near(new Vector2(0.25f, 0.5f), r.material.GetTextureOffset("_MainTex"));   // frame 9 wraps to 1
    }

    // 2x2 sheet, one frame a second: Start's first wait ends at frame 2, then frames change at 3, 4, 5, 6.
    [Theory]
    [InlineData(1, true, 6)]
    [InlineData(-1, true, 0)]
    [InlineData(1, false, 0)]
    public void TextureUVAnimation_DestroyedAfterLoopTimes(int loops, bool destroy, int destroyedAtFrame)
    {
        var go = Inactive("uvAnim");
        Renderer<MeshRenderer>(go);
        var t = go.AddComponent<TextureUVAnimation>();
        t.mTilingsX = 2; t.mTilingsY = 2; t.LoopTimes = loops; t.isDestroyMyself = destroy;
        go.SetActive(true);
        // When the object should survive, 30 one-second frames are stepped; with -1 loops or
        // isDestroyMyself false it is still there at the end.
        int last = destroyedAtFrame > 0 ? destroyedAtFrame : 30;
        Frames(last - 1, 1f);
        Assert.True(go);
        Frames(1, 1f);
        Assert.Equal(destroyedAtFrame == 0, (bool)go);
    }

    [Theory]
    [InlineData(new[] { 3001, 3002 }, 3001, 3002)]
    [InlineData(new int[0], 3100, 2000)]
    [InlineData(null, 2000, 2000)]
    public void SetRenderQueue(int[] queues, int q0, int q1)
    {
        // queues gives one queue per material index and leaves later ones at 2000: {3001, 3002}
        // gives 3001, 3002, 2000. An empty array gives queue to the first material only (3100,
        // 2000, 2000), and null changes nothing.
        var go = Inactive("fx");
        var r = go.AddComponent<MeshRenderer>();
        r.sharedMaterials = new[] { Mat("a"), Mat("b"), Mat("c") };
        var s = go.AddComponent<SetRenderQueue>();
        s.queue = 3100; s.queues = queues;
        go.SetActive(true);
        Frames(1);
        Assert.Equal(new[] { q0, q1, 2000 }, r.sharedMaterials.Select(m => m.renderQueue));
        r.sharedMaterials[1].renderQueue = 2000; // enabled again: the queues are written again
        go.SetActive(false); go.SetActive(true);
        Assert.Equal(q1, r.sharedMaterials[1].renderQueue);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TimedObjectDestructor(bool detach)
    {
        var go = Inactive("fx");
        var child = Child(go);
        // Looked up by full name in the assembly that holds EffectMono.
        var type = typeof(EffectMono).Assembly.GetType("Game.Extend.Effect.TimedObjectDestructor");
        var c = go.AddComponent(type);
        type.GetField("timeOut").SetValue(c, 0.5f);
        type.GetField("detachChildren").SetValue(c, detach);
        go.SetActive(true);
        // Alive at 0.4 s and destroyed by 0.6 s; with detachChildren the child outlives it and
        // ends with no parent.
        Frames(4, 0.1f);
        Assert.True(go);
        Frames(2, 0.1f);
        Assert.False(go);
        Assert.Equal(detach, (bool)child);
        if (detach) Assert.Null(child.transform.parent);
    }

    [Fact]
    public void BillboardsTurnToCamera()
    {
        var cam = StartGame();
        cam.transform.position = new Vector3(4, 10, 6);
        var full = Inactive("full");
        full.AddComponent<LookAtCameraBillboard>();
        var y = Inactive("y");
        y.AddComponent<LookAtCameraBillBoardY>();
        var ex = Inactive("ex");
        ex.AddComponent<LookAtCameraBillboardEx>();
        // Each object sits at (0, 2, 0), so the way to the camera at (4, 10, 6) is (4, 8, 6). The
        // full billboard faces along it. The y one only turns around y, toward (4, 0, 6), and
        // stays upright. The Ex one points its up axis at the camera.
        foreach (var go in new[] { full, y, ex }) { go.transform.position = new Vector3(0, 2, 0); go.SetActive(true); }
        Frames(1);
        var toCam = new Vector3(4, 8, 6).normalized;
        Near(toCam, full.transform.forward);
        Near(new Vector3(4, 0, 6).normalized, y.transform.forward);
        Near(Vector3.up, y.transform.up);
        Near(toCam, ex.transform.up);
    }

    [Fact]
    public void AnimationEventCallBack_ByAnimationEventMessages()
    {
        var go = Inactive("model");
        var cb = go.AddComponent<AnimationEventCallBack>();
        go.SetActive(true);
        // Sent before any action is set, so the callbacks must cope with being unset.
        go.SendMessage("VoidCallBackFun", null, SendMessageOptions.DontRequireReceiver);   // no listener yet
        var got = new List<object>();
        cb.VoidCallBackAction = () => got.Add("void");
        cb.IntCallBackAction = i => got.Add(i);
        cb.StringCallBackAction = s => got.Add(s);
        go.SendMessage("VoidCallBackFun");
        go.SendMessage("IntCallBackFun", 7);
        go.SendMessage("StringCallBackFun", "hit");
        Assert.Equal(new object[] { "void", 7, "hit" }, got);
    }

    [Fact]
    public void GrowingBranch_LogoFlash()
    {
        var branch = Inactive("branch");
        var br = Renderer<MeshRenderer>(branch);
        branch.AddComponent<GrowingBranch>().m_growSpeed = 0.5f;
        var logo = Inactive("logo");
        var logoMat = Renderer<MeshRenderer>(logo).sharedMaterial;
        var f = logo.AddComponent<LogoFlash>();
        f._Speed = 1f; f._StartOffset = 2f; f._Interval = 0.5f;
        branch.SetActive(true); logo.SetActive(true);
        // After 0.5 s at grow speed 0.5 the branch is at 0.25: _AlphaReduce is 0.75 (1 - 0.25) and
        // _RangeScale is 4 (1 / 0.25). The logo offset goes from 2 to 2.5 at speed 1.
        Frames(1, 0.5f);
        Assert.Equal(0.75f, br.material.GetFloat("_AlphaReduce"), 4);
        Assert.Equal(4f, br.material.GetFloat("_RangeScale"), 4);
        Assert.Equal(2.5f, logoMat.GetFloat("_Offset"), 4);
        Frames(3, 0.5f);   // grown to 1; the flash passed 1 and waits at its start
        Assert.Equal(0f, br.material.GetFloat("_AlphaReduce"), 4);
        Assert.Equal(1f, br.material.GetFloat("_RangeScale"), 4);
        Assert.Equal(2f, logoMat.GetFloat("_Offset"), 4);
    }

    [Fact]
    public void Lightning_GlobalsAndKeyword_ClearedOnDisable()
    {
        var wall = Inactive("wall");
        var wallMat = Renderer<MeshRenderer>(wall).sharedMaterial;
        wall.SetActive(true);
        var go = Inactive("lightning");
        var l = go.AddComponent<Lightning>();
        // After one second the curve gives intensity 2. The color (1, 0.5, 0, 1) is stored doubled
        // as (2, 1, 0, 2), and direction x 1, y 0 becomes (1, 0, 0, 0).
        l.intensity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 2));
        l.color = new Color(1f, 0.5f, 0f, 1f); l.lightningDirY = 0; l.lightningDirX = 1;
        go.SetActive(true);
        Frames(2, 0.5f);
        // The wall's material is never given to Lightning; its keyword shows the effect reaching
        // other materials in the scene.
        Assert.True(wallMat.IsKeywordEnabled("LIGHTNING_ON"));
        Assert.True(new Vector4(2f, 1f, 0f, 2f) == Shader.GetGlobalVector("g_lightningColor"));
        Assert.True(new Vector4(1, 0, 0, 0) == Shader.GetGlobalVector("g_lightningDir"));
        // Disabling acts at once, with no frame stepped: the keyword goes off and the global color
        // is zeroed.
        l.enabled = false;
        Assert.False(wallMat.IsKeywordEnabled("LIGHTNING_ON"));
        Assert.Equal(default, Shader.GetGlobalVector("g_lightningColor"));
        l.enabled = true;
        Frames(1, 0.5f);
        Assert.True(wallMat.IsKeywordEnabled("LIGHTNING_ON"));
    }

    [Fact]
    public void FarFogPlane_FogGlobalsFollowsCamera()
    {
        var cam = StartGame();
        cam.transform.position = new Vector3(0, 1, -10);
        var go = Inactive("fog");
        var r = Renderer<MeshRenderer>(go);
        var fog = go.AddComponent<FarFogPlane>();
        fog.fogStart = 10; fog.fogEnd = 50; fog.fogIntensity = 2; fog.fogTransition = 4;
        go.SetActive(true);
        Frames(1);
        Assert.False(r.castShadows);
        Assert.Equal(0.05f, Shader.GetGlobalFloat("g_fogRange"), 5);
        Assert.Equal(0.25f, Shader.GetGlobalFloat("g_fogTransition"), 5);
        Assert.Equal(33.7f, Shader.GetGlobalFloat("g_fogSectionDistance"), 4);
        // For the camera at (0, 1, -10) the plane is placed at (0, 1, 10), and its material gets
        // the inverse of the camera's view-projection matrix.
        Near(new Vector3(0, 1, 10), go.transform.position);
        Assert.True((cam.projectionMatrix * cam.worldToCameraMatrix).inverse == r.sharedMaterial.GetMatrix("_vpInverse"));
        fog.fogEnable = false;
        // ResetFog applies the switch: the range global goes to 0 and the renderer is disabled.
        fog.ResetFog();
        Assert.Equal(0f, Shader.GetGlobalFloat("g_fogRange"));
        Assert.False(r.enabled);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CharacterMaterialController_EmissiveFlow(bool flow)
    {
        var go = Inactive("hero");
        var shared = Mat("hero");
        shared.EnableKeyword("EMISSIVE_FLOW_ON");
        var r = Renderer<SkinnedMeshRenderer>(go, shared);
        // _EmissiveFlow sets the keyword on the renderer's own copy: off when false, even though
        // the shared material has it on.
        go.AddComponent<CharacterMaterialController>()._EmissiveFlow = flow;
        go.SetActive(true);
        Frames(1);
        Assert.Equal(flow, r.material.IsKeywordEnabled("EMISSIVE_FLOW_ON"));
        Assert.NotSame(shared, r.sharedMaterial);   // a per-renderer copy; the shared one is left alone
        Assert.True(shared.IsKeywordEnabled("EMISSIVE_FLOW_ON"));
    }

    [Fact]
    public void ParticleSystemScale_FollowsParentScale()
    {
        var parent = new GameObject("parent");
        parent.transform.localScale = new Vector3(2, 2, 2);
        var go = Inactive("ps", parent.transform);
        // The parent's scale of 2 is applied on top of each object's own: go becomes 2 and half
        // becomes 0.5 * 2 = 1. A later parent scale of (3, 1, 3) is taken up on the next frame.
        go.AddComponent<ParticleSystemScale>();
        go.SetActive(true);
        var half = Inactive("half", parent.transform);
        half.transform.localScale = Vector3.one * 0.5f;
        half.AddComponent<ParticleSystemScale>();
        half.SetActive(true);
        Frames(1);
        Near(new Vector3(2, 2, 2), go.transform.localScale);
        Near(Vector3.one, half.transform.localScale);   // its own scale counts
        parent.transform.localScale = new Vector3(3, 1, 3);
        Frames(1);
        Near(new Vector3(3, 1, 3), go.transform.localScale);
    }

    [Theory]
    [InlineData(false, -2f)]
    [InlineData(true, -6f)]
    public void ParticleZOffset_MovesTowardCamera(bool dynamic, float z)
    {
        var cam = StartGame();
        cam.transform.position = new Vector3(0, 0, -10);
        var go = Inactive("fx");
        var p = go.AddComponent<ParticleZOffset>();
        // The camera is at z -10. Without Dynamic the offset of 2 is applied once (z -2); with it,
        // each of the 3 frames moves 2 more toward the camera (z -6).
        p.ZOffset = 2; p.Dynamic = dynamic;
        go.SetActive(true);
        Frames(3);
        Near(new Vector3(0, 0, z), go.transform.position);
    }

    [Fact]
    public void ParticleZOffset_ShaderOffsetOnChildParticles()
    {
        var go = Inactive("fx");
        var ps = Child(go, "ps").AddComponent<ParticleSystem>();
        var r = Renderer<ParticleSystemRenderer>(ps.gameObject);
        var p = go.AddComponent<ParticleZOffset>();
        // The offset goes to _ZOffset on the child particle renderer's material as soon as the
        // object is activated, before any frame.
        p.UseShaderZOffset = true; p.ZOffset = 1.5f;
        go.SetActive(true);
        Assert.Equal(1.5f, r.material.GetFloat("_ZOffset"));
    }

    [Fact]
    public void LightmapInfoData_AppliedAtAwake()
    {
        var go = Inactive("rock");
        var info = go.AddComponent<LightmapInfoData>();
        info.renderer = Renderer<MeshRenderer>(go);
        info.lightmapIndex = 3;
        info.lightmapScaleOffset = new Vector4(0.5f, 0.25f, 0.1f, 0.2f);
        // The index and scale-offset reach the renderer on activation, with no frame stepped.
        go.SetActive(true);
        Assert.Equal(3, info.renderer.lightmapIndex);
        Assert.True(new Vector4(0.5f, 0.25f, 0.1f, 0.2f) == info.renderer.lightmapScaleOffset);
    }

    [Fact]
    public void RainsplashBox_UsesManagersMeshCoveringItsArea()
    {
        var cam = StartGame();
        cam.transform.position = new Vector3(0, 2, -20);
        var root = Inactive("rain");
        var manager = root.AddComponent<RainsplashManager>();
        // 200 particles with 4 vertices and 6 indices each give 800 vertices and 1200 triangle
        // indices. They spread over an 8 by 8 area 3 high: bounds centre (0, 1.5, 0), size (8, 3,
        // 8).
        manager.areaSize = 8; manager.areaHeight = 3; manager.numberOfParticles = 200;
        var box = Inactive("box", root.transform);
        box.transform.localRotation = Quaternion.Euler(0, 30, 0);
        box.AddComponent<MeshFilter>();
        Renderer<MeshRenderer>(box);
        var b = box.AddComponent<RainsplashBox>();
        box.SetActive(true);
        root.SetActive(true);
        Frames(1);

        var mesh = box.GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(manager.GetPreGennedMesh(), mesh);
        // The box's 30-degree turn is reset to identity when it takes the manager's mesh.
        Assert.True(box.transform.localRotation == Quaternion.identity);
        Assert.Equal(800, mesh.vertexCount);
        Assert.Equal(1200, mesh.triangles.Length);
        Near(new Vector3(0, 1.5f, 0), mesh.bounds.center);
        Near(new Vector3(8, 3, 8), mesh.bounds.size);
        var v = mesh.vertices;
        float s = manager.splashSize;
        // Vertices may stick out of the area sideways by up to splashSize but stay within 0 to 3
        // in height; the min and max checks show the whole area is used.
        Assert.All(v, p => Assert.True(Mathf.Abs(p.x) <= 4 + s && Mathf.Abs(p.z) <= 4 + s && p.y >= 0 && p.y <= 3, p.ToString()));
        Assert.True(v.Min(p => p.x) < -3 && v.Max(p => p.x) > 3 && v.Min(p => p.z) < -3 && v.Max(p => p.z) > 3);
        Assert.True(v.Min(p => p.y) < 0.5f && v.Max(p => p.y) > 2.5f);
        Assert.True(b.enabled);                          // the box is seen by the camera
        // Turned 180 degrees, the camera at z -20 looks away from the box, and the component is
        // disabled on the next frame.
        cam.transform.rotation = Quaternion.Euler(0, 180, 0);
        Frames(1);
        Assert.False(b.enabled);
    }
}
