/*
 * Builds small scenes of UI and profiling components, drives them through direct event-system
 * handler calls or queued IMGUI clicks with engine steps, and asserts on the resulting object,
 * component and quality-setting state. Components whose fields must be set before Awake are added
 * to inactive objects, then activated. The QualitySwitch tests share a Stage of lights, renderers
 * and tagged objects, create the panel, step one frame so it applies its starting settings, and
 * then click buttons by label.
 */
using System.Text.RegularExpressions;
using Game.PerformanceProfiler;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

// UI components driven by the event system's calls, and the QualitySwitch panel by IMGUI clicks.
public class UiProfilingTests : SceneTest
{
    public override void Dispose()
    {
        // The sound hook is static, so it is cleared before the base reset; otherwise later tests
        // would keep adding to a finished test's list.
        UIButtonSound.PlayUISoundAction = null;
        base.Dispose();
    }

    /// <summary>
    /// Only the screen position is set, and no event system is passed.
    /// </summary>
    static PointerEventData Pointer(float x, float y) => new PointerEventData(null) { position = new Vector2(x, y) };

    [Fact]
    public void BoundTooltip_ShowsTextAtPointerOrTrigger_HidesOnExit()
    {
        var tip = Inactive("tooltip");
        var item = tip.AddComponent<BoundTooltipItem>();
        item.ToolTipOffset = new Vector3(10, -20, 0);
        var label = Inactive("label", tip.transform);
        var text = label.AddComponent<Text>();
        // Only the label's own flag is set here; it becomes visible once its inactive tooltip
        // parent is activated.
        label.SetActive(true);
        var trigger = new GameObject("icon").AddComponent<BoundTooltipTrigger>();
        trigger.text = "Sword of dawn";
        trigger.transform.position = new Vector3(5, 6, 7);
        tip.SetActive(true);
        // Activating the tooltip runs its Awake, which, as this check shows, turns it off again.
        Assert.False(tip.activeSelf);   // hidden at Awake

        // On pointer enter the offset is added to the pointer position: (100, 200) + (10, -20)
        // gives (110, 180, 0).
        trigger.OnPointerEnter(Pointer(100, 200));
        Assert.True(tip.activeSelf);
        Assert.Equal("Sword of dawn", text.text);
        Assert.True(new Vector3(110, 180, 0) == tip.transform.position);
        trigger.OnPointerExit(Pointer(100, 200));
        Assert.False(tip.activeSelf);
        // A select event has no pointer, so the trigger's world position is used instead: (5, 6,
        // 7) + (10, -20, 0) gives (15, -14, 7).
        trigger.OnSelect(new BaseEventData(null));
        Assert.True(tip.activeSelf);
        Assert.True(new Vector3(15, -14, 7) == tip.transform.position);
        trigger.OnDeselect(new BaseEventData(null));
        Assert.False(tip.activeSelf);
    }

    /// <summary>
    /// Rows: a disabled button without playOnDisable stays silent; a disabled button with
    /// playOnDisable plays; an object without a button always plays.
    /// </summary>
    [Theory]
    [InlineData(true, false, false, false)]
    [InlineData(true, false, true, true)]
    [InlineData(false, false, false, true)]
    public void UIButtonSound_PlaysOnClick_UnlessButtonDisabled(bool hasButton, bool buttonEnabled, bool playOnDisable, bool plays)
    {
        var go = Inactive("btn");
        if (hasButton) go.AddComponent<Button>().enabled = buttonEnabled;
        var s = go.AddComponent<UIButtonSound>();
        s.soundName = "ui_click"; s.playOnDisable = playOnDisable;
        go.SetActive(true);
        var played = new List<string>();
        UIButtonSound.PlayUISoundAction = played.Add;
        // Every pointer-click handler on the object receives the click, so the Button's own
        // handler also runs when a Button is present.
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(Pointer(1, 1));
        Assert.Equal(plays ? new[] { "ui_click" } : new string[0], played);
    }

    [Fact]
    public void CanvasDepthVOList_CollectsChildrenInactiveToo()
    {
        var module = Inactive("UIModule");
        var list = module.AddComponent<CanvasDepthVOList>();
        module.SetActive(true);
        // An update on a module with no children leaves the list empty.
        list.UpdateCanvasDepthVOList();
        Assert.Empty(list.list);
        var a = new GameObject("a").AddComponent<CanvasDepthVO>();
        a.transform.SetParent(module.transform);
        // The inactive grandchild is still collected, and it follows its parent: a comes before
        // hidden.
        var hidden = Inactive("hidden", a.transform).AddComponent<CanvasDepthVO>();
        list.UpdateCanvasDepthVOList();
        Assert.Equal(new[] { a, hidden }, list.list);
        var extra = new GameObject("extra").AddComponent<CanvasDepthVO>();
        // A manual add appends the object even though extra is not under the module.
        list.AddToCanvasDepthVOList(extra);
        Assert.Equal(new[] { a, hidden, extra }, list.list);
    }

    [Fact]
    public void Accordion_AddsLayoutToggleGroupAndFitter()
    {
        var go = new GameObject("accordion");
        // Adding Accordion alone is enough; the checks below show that it brings the other three
        // components.
        go.AddComponent<Accordion>();
        Assert.NotNull(go.GetComponent<VerticalLayoutGroup>());
        Assert.NotNull(go.GetComponent<ToggleGroup>());
        Assert.NotNull(go.GetComponent<ContentSizeFitter>());
    }

    // The test scene of the profiling panel: lights, terrain, characters, particles, alpha-tested and blended
    // renderers and a tagged test object.
    sealed class Stage
    {
        public Light sun = new GameObject("sun").AddComponent<Light>();
        public GameObject terrain = new GameObject("terrain", typeof(Terrain));
        public SkinnedMeshRenderer hero = Rend<SkinnedMeshRenderer>("hero", 2000);
        public Animator animator = new GameObject("anim").AddComponent<Animator>();
        public ParticleSystem ps = new GameObject("ps").AddComponent<ParticleSystem>();
        /// <summary>
        /// Grass uses queue 2450, while glass and the legacy particles use 3000; the AlphaTest
        /// click disables only grass, and Alpha Blend disables glass.
        /// </summary>
        public ParticleRenderer legacy = Rend<ParticleRenderer>("legacy", 3000);
        public MeshRenderer grass = Rend<MeshRenderer>("grass", 2450);
        public MeshRenderer glass = Rend<MeshRenderer>("glass", 3000);
        public GameObject test = new GameObject("test") { tag = "TestObject" };

        public Stage()
        {
            sun.type = LightType.Directional;
            ps.GetComponent<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("p"));
        }

        /// <summary>
        /// Each renderer gets its own material, using a shader found by the object's name and the
        /// given render queue.
        /// </summary>
        static T Rend<T>(string name, int queue) where T : Renderer
        {
            var r = new GameObject(name).AddComponent<T>();
            r.sharedMaterial = new Material(Shader.Find(name)) { renderQueue = queue };
            return r;
        }
    }

    static GameObject Panel(bool memory)
    {
        // MemoryProfile is set while the object is inactive so that Awake already sees it; true
        // also starts the memory statistics logging.
        var go = Inactive("profiler");
        go.AddComponent<QualitySwitch>().MemoryProfile = memory;
        go.SetActive(true);
        return go;
    }

    static void Click(string label, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            // Each click is queued and then consumed by one step, so n clicks take n frames.
            EngineHost.QueueClick(label);
            EngineHost.Step();
        }
    }

    [Fact]
    public void QualitySwitch_AppliesSettings_FpsCounter_PrintsAtEnd()
    {
        var s = new Stage();
        var log = new List<string>();
        // The log callback is registered before the panel exists so that its start messages are
        // captured.
        Application.RegisterLogCallback((msg, stack, type) => log.Add(msg));
        var panel = Panel(true);
        Frames(1);
        Assert.Equal(0, QualitySettings.pixelLightCount);
        Assert.True(s.sun.enabled);
        Assert.Equal(LightShadows.Hard, s.sun.shadows);
        Assert.Equal(300, Shader.globalMaximumLOD);
        Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
        Assert.True(s.animator.applyRootMotion);
        Assert.Contains(log, l => l.Contains("FPS Statistics Start"));
        Assert.Contains(log, l => l.Contains("Memory Statistics Start"));

        // The counter appears once a second of real time has passed.
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("FPSCounter") != null, 5f));
        var m = Regex.Match(GameObject.Find("FPSCounter").GetComponent<GUIText>().text, @"^ MS : (\S+) FPS : (\S+)$");
        Assert.True(m.Success);
        float ms = float.Parse(m.Groups[1].Value), fps = float.Parse(m.Groups[2].Value);
        Assert.True(fps > 0);
        // Both numbers come from the same measurement, so ms equals 1000 / fps to one decimal
        // place; for example, fps 30 gives ms 33.3.
        Assert.Equal(1000f / fps, ms, 1);

        // Destroying the panel removes the counter and writes the closing summaries within one
        // frame.
        GameObject.Destroy(panel);
        Frames(1);
        Assert.Null(GameObject.Find("FPSCounter"));
        Assert.Contains(log, l => l.StartsWith("FPS : min : "));
        Assert.Contains(log, l => l.StartsWith("Mono Used Size"));
    }

    [Fact]
    public void QualitySwitch_EachButtonCyclesItsSetting()
    {
        var s = new Stage();
        Panel(false);
        Frames(1);

        // Shadow goes from Hard to None on the first click; three more clicks bring it back to
        // Hard, so the cycle has four states.
        Click("Shadow");
        Assert.Equal(LightShadows.None, s.sun.shadows);
        Click("Shadow", 3);
        Assert.Equal(LightShadows.Hard, s.sun.shadows);
        Assert.True(s.sun.enabled);
        Click("Shader");
        Assert.Equal(100, Shader.globalMaximumLOD);
        Click("Shader");
        Assert.Equal(300, Shader.globalMaximumLOD);
        // Terrain stays active after two clicks, is hidden on the third and shown again on the
        // fourth.
        Click("Terrain", 2);
        Assert.True(s.terrain.activeSelf);
        Click("Terrain");
        Assert.False(s.terrain.activeSelf);
        Click("Terrain");
        Assert.True(s.terrain.activeSelf);
        // The hero stays enabled through four clicks and is disabled on the fifth.
        Click("Character", 4);
        Assert.True(s.hero.enabled);
        Click("Character");
        Assert.False(s.hero.enabled);
        // The first click drops root motion, the second disables the animator, and the third
        // restores both.
        Click("Animation");
        Assert.False(s.animator.applyRootMotion);
        Assert.True(s.animator.enabled);
        Click("Animation");
        Assert.False(s.animator.enabled);
        Click("Animation");
        Assert.True(s.animator.enabled && s.animator.applyRootMotion);
        Click("AlphaTest");
        Assert.False(s.grass.enabled);
        Assert.True(s.glass.enabled);
        // Anisotropic filtering goes Disable, Enable, ForceEnable; the next click sets the texture
        // limit to 3, and the one after returns both settings to their start values.
        Click("TexQuality");
        Assert.Equal(AnisotropicFiltering.Enable, QualitySettings.anisotropicFiltering);
        Click("TexQuality");
        Assert.Equal(AnisotropicFiltering.ForceEnable, QualitySettings.anisotropicFiltering);
        Click("TexQuality");
        Assert.Equal(3, QualitySettings.masterTextureLimit);
        Click("TexQuality");
        Assert.Equal(0, QualitySettings.masterTextureLimit);
        Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
        // The first click sets the shadow distance to 10, and four more end at 12.
        Click("ShadowDist");
        Assert.Equal(10f, QualitySettings.shadowDistance);
        Click("ShadowDist", 4);
        Assert.Equal(12f, QualitySettings.shadowDistance);
        Click("Particles");
        Assert.False(s.ps.enableEmission);
        Assert.False(s.legacy.gameObject.activeSelf);
        Click("Alpha Blend");
        Assert.False(s.glass.enabled);
        Click("Test Objects");
        Assert.False(s.test.activeSelf);

        Click("ShowUI");   // hides the other buttons: a click on them does nothing
        Click("Test Objects");
        Assert.False(s.test.activeSelf);
        // A second ShowUI click brings the buttons back, so the next Test Objects click shows the
        // object again.
        Click("ShowUI");
        Click("Test Objects");
        Assert.True(s.test.activeSelf);
    }
}
