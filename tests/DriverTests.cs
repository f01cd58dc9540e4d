/*
 * Every test starts from the same setup. Engine and driver statics are reset, and three zipped
 * bundles with their version list are published under /v1/res/. A shipped load view and a local
 * list go into StreamingAssets, and a dev file points the driver at the local server. A test then
 * changes the server, the persistent files or console input, and calls Run to load the driver
 * scene and step it for up to a timeout. It then checks the requests the server logged, the files
 * under persistent/res and the static URL and log settings. Confirm prompts go through the
 * console: their codes are read from captured output and their answers come from the swapped
 * standard input. Fresh acts as a relaunch within one test, so a second Run sees what the first
 * left on disk.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Plugins.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Driver run through player/'s scene against a local update server holding the layout of stubs/make_sample_data.py.
public class DriverTests : SceneTest
{
    /// <summary>
    /// Bundle paths under res/, used as keys of files, as server paths and as local file names.
    /// </summary>
    const string GameVer = "GameVersion.assetbundle", View = "XG/Driver/UDriverLoadView.assetbundle", Dll = "XG/Code/Assembly-CSharp.assetbundle";
    readonly DriverTestServer server = new();
    readonly List<string> log = new();
    readonly StringWriter output = new();
    readonly TextReader stdin = Console.In;
    readonly TextWriter stdout = Console.Out;
    /// <summary>
    /// What the server publishes, keyed by path; the code bundle wraps the file of the assembly
    /// that holds Driver.
    /// </summary>
    readonly Dictionary<string, byte[]> files;
    Driver driver;

    public DriverTests()
    {
        Fresh();
        files = new()
        {
            [GameVer] = Bundle("GameVersion.txt", Encoding.UTF8.GetBytes("1.0.0")),
            [View] = Bundle("NewLoadView.prefab", Encoding.UTF8.GetBytes("NewLoadView RectTransform\nNewLoadView/ProgInfo RectTransform Text\n")),
            [Dll] = Bundle("Assembly-CSharp.bytes", File.ReadAllBytes(typeof(Driver).Assembly.Location)),
        };
        // The shipped view is named UDriverLoadView and the server's NewLoadView, so the shown
        // view's name tells which copy was loaded; the local list gives the shipped file's MD5 and
        // length.
        var shipped = Bundle("UDriverLoadView.prefab", Encoding.UTF8.GetBytes("UDriverLoadView RectTransform\nUDriverLoadView/ProgInfo RectTransform Text\n"));
        Write(dataDir + "/StreamingAssets/" + View, shipped);
        Write(dataDir + "/StreamingAssets/DriverVersion.txt", List(new() { [View] = shipped }));
        Publish("1.0 v1\nothers v1\n", "v1");
        Dev("{\"updateroot\": \"" + server.Url + "\"}");
        Console.SetOut(output);
        // Standard input is emptied so a prompt reads end of input; tests that expect prompts set
        // their own answers.
        Console.SetIn(new StringReader(""));
    }

    public override void Dispose()
    {
        Console.SetIn(stdin);
        Console.SetOut(stdout);
        server.Dispose();
        base.Dispose();
    }

    // A new start of the program: a cleared scene and the Driver's static state as at launch.
    void Fresh(string version = "1.0")
    {
        EngineHost.Reset();
        EngineHost.SetPaths(dataDir + "/persistent", dataDir + "/StreamingAssets");
        EngineHost.Version = version;
        Application.RegisterLogCallback((m, s, t) => { lock (log) log.Add(m); });
        var dev = DriverDevConfigMgr.instance;
        // The dev config object is a singleton kept across runs, so what the last dev file set is
        // cleared: -1 and empty strings, the values the empty-file case expects to remain.
        dev.logLevel = -1;
        dev.updateRoot = dev.configFileUrl = dev.updateUrl = dev.updatePacakgeUrl = "";
        // A loopback address the test server does not serve, so the driver reaches the server only
        // through the dev file's updateroot.
        UrlList.updateRoot = "http://127.0.0.1:1";
        Global.urlList = new UrlList();
        Global.assembly = null;
        Driver.InReview = false;
        SimpleLogger.instance.CurrentLogLevels = (LogLevel)63;
        ShaderUtils.ShaderRuntime.loader = null;
        ShaderUtils.ShaderRuntime.inGameRuntime = false;
        SDKProxy.instance.sdkEnabled = false;
        SDKProxy.instance.checkAppVersionResult = CheckAppVersionResult.Good;
        server.Requests.Clear();
    }

    bool Run(bool loadDll = false, bool checkUpdate = true, float timeout = 10f)
    {
        // Tests read a true result as the game having started within timeout seconds; the driver
        // is kept for ProgInfo.
        driver = DriverScene.Load(loadDll, checkUpdate);
        return DriverScene.Run(timeout);
    }

    static byte[] Bundle(string entry, byte[] data)
    {
        // The archive is disposed before ToArray so that its directory gets written; leaveOpen
        // keeps mem usable after that.
        var mem = new MemoryStream();
        using (var zip = new ZipArchive(mem, ZipArchiveMode.Create, true))
        using (var s = zip.CreateEntry(entry).Open()) s.Write(data);
        return mem.ToArray();
    }

    /// <summary>
    /// One line per file: path, lowercase hex MD5, byte length, 1, joined with \n with no trailing
    /// newline, e.g. GameVersion.assetbundle,&lt;md5&gt;,&lt;length&gt;,1.
    /// </summary>
    static byte[] List(Dictionary<string, byte[]> list) => Encoding.ASCII.GetBytes(string.Join("\n",
        list.Select(kv => $"{kv.Key},{Convert.ToHexStringLower(MD5.HashData(kv.Value))},{kv.Value.Length},1")));

    static void Write(string path, byte[] data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    void Publish(string config, string dir)
    {
        Write(server.Root + "/config.txt", Encoding.ASCII.GetBytes(config));
        foreach (var kv in files) Write($"{server.Root}/{dir}/res/{kv.Key}", kv.Value);
        Write($"{server.Root}/{dir}/res/DriverVersion.txt", List(files));
    }

    void Dev(string json) => Write(dataDir + "/persistent/dev", Encoding.UTF8.GetBytes(json));
    string Res(string path) => dataDir + "/persistent/res/" + path;
    string[] Fetched() => server.Requests.Where(p => p != "/config.txt" && !p.EndsWith("/DriverVersion.txt")).ToArray();
    /// <summary>
    /// Takes the number in parentheses that ends each prompt line starting with the bracketed tag,
    /// e.g. a line ending in (1003) gives "1003".
    /// </summary>
    string[] Confirms() => Regex.Matches(output.ToString(), @"^\[提示\].*\((\d+)\)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
    /// <summary>
    /// Single fails if there is no ProgInfo or more than one, which catches two views shown at
    /// once.
    /// </summary>
    Text ProgInfo() => driver.driverUIParent.GetComponentsInChildren<Text>().Single(t => t.name == "ProgInfo");

    // Standard input whose line comes from the test (e.g. the network is back, then "1" = retry).
    sealed class Answer(Func<string> line) : TextReader
    {
        /// <summary>
        /// The function runs at each ReadLine, so its side effect, such as clearing Broken, happens
        /// just as the prompt takes its answer.
        /// </summary>
        public override string ReadLine() => line();
    }

    [Fact]
    public void DevFile_OverridesUrlsAndLogLevels_EmptyFileChangesNothing()
    {
        // With the root config gone, only the dev file's configurl finds a config; that config
        // names v2, but updateurl points back to v1/res, which holds the files.
        File.Delete(server.Root + "/config.txt");
        Write(server.Root + "/alt/config.txt", Encoding.ASCII.GetBytes("1.0 v2\n"));
        Dev($"{{\"loglevel\": 12, \"updateroot\": \"{server.Url}\", \"configurl\": \"{server.Url}/alt/config.txt\", " +
            $"\"updateurl\": \"{server.Url}/v1/res\", \"updatepkgurl\": \"http://127.0.0.1:1/pkg\"}}");
        Assert.True(Run());
        Assert.Equal(LogLevel.WARNING | LogLevel.ERROR, SimpleLogger.instance.CurrentLogLevels);
        Assert.Equal(server.Url, UrlList.updateRoot);
        Assert.Equal(server.Url + "/alt/config.txt", Global.urlList.configFileUrl);
        Assert.Equal(server.Url + "/v1/res", Global.urlList.updateUrl);
        Assert.Equal("http://127.0.0.1:1/pkg", Global.urlList.updatePacakgeUrl);

        // Second half: an empty dev file is only loaded, not run; it logs that the content is
        // empty and leaves every value as Fresh set it.
        Fresh();
        Dev("");
        DriverScene.Load(false, true);
        Assert.Contains(log, m => m.Contains("the content is empty"));
        Assert.Equal(-1, DriverDevConfigMgr.instance.logLevel);
        Assert.Equal("", DriverDevConfigMgr.instance.updateRoot);
        Assert.Equal(LogLevel.DEBUG | LogLevel.WARNING | LogLevel.ERROR | LogLevel.EXCEPT | LogLevel.CRITICAL, SimpleLogger.instance.CurrentLogLevels);
    }

    [Fact]
    public void LoadView_UnderUIParent_ResCopyShows92Percent()
    {
        Assert.True(Run());
        var view = ProgInfo().transform.parent;
        Assert.StartsWith("NewLoadView", view.name); // the server's view from res/ replaced the shipped one
        Assert.Same(driver.driverUIParent, view.parent);
        Assert.Equal(1, driver.driverUIParent.childCount);
        Assert.Equal("92.00%", ProgInfo().text);
    }

    [Theory]
    [InlineData("1.0 v1\nothers v2\n", "v1")]
    [InlineData("2.0 v2\nbad line x\nothers v3\n", "v3")]
    [InlineData("2.0 v2\n", "public")]
    public void ServerConfig_VersionElseOthersElsePublic(string config, string dir)
    {
        // The 1.0 line wins over others (v1); with no 1.0 line, the unparsable line is logged and
        // skipped and others gives v3; with neither, the public directory is used.
        Publish(config, dir);
        Assert.True(Run());
        Assert.Equal($"{server.Url}/{dir}/res", Global.urlList.updateUrl);
        Assert.Equal($"{server.Url}/{dir}/updatePackage", Global.urlList.updatePacakgeUrl);
        Assert.Equal(config.Contains("bad"), log.Any(m => m.Contains("bad line x")));
    }

    [Fact]
    public void VersionChange_NewNameClearsResAndRewritesConf()
    {
        // A driver_conf naming the current version 1.0 keeps res/ and its mark; a relaunch as 2.0
        // clears res/ and writes 2.0 into driver_conf, and others still maps 2.0 to v1.
        Write(dataDir + "/persistent/driver_conf", Encoding.UTF8.GetBytes("{\"lastVersionName\":\"1.0\"}"));
        Write(Res("mark"), new byte[1]);
        Assert.True(Run());
        Assert.True(File.Exists(Res("mark")));

        Fresh("2.0");
        Assert.True(Run());
        Assert.False(File.Exists(Res("mark")));
        Assert.Contains("\"2.0\"", File.ReadAllText(dataDir + "/persistent/driver_conf"));
    }

    [Fact]
    public void VersionLists_LocalFromStreamingAssets_ServerListDownloaded()
    {
        // A line added to the shipped list turns up in the local list copy, while the server list
        // is stored byte for byte.
        File.AppendAllText(dataDir + "/StreamingAssets/DriverVersion.txt", "\nshipped.txt,0123,4,1");
        Assert.True(Run());
        Assert.Contains("shipped.txt,0123,4,1", File.ReadAllLines(Res("DriverVersion_local.txt")));
        Assert.Equal(File.ReadAllBytes(server.Root + "/v1/res/DriverVersion.txt"), File.ReadAllBytes(Res("DriverVersion.txt")));
    }

    [Fact]
    public void ResourceUpdate_FetchesChangedFiles_SecondRunNothing()
    {
        var progress = new List<float>();
        driver = DriverScene.Load(false, true);
        Assert.True(EngineHost.RunUntil(() => { progress.Add(DriverLoadView.instance.progress); return DriverScene.GameStarted(); }, 10f));
        Assert.Equal(files.Keys.Select(p => "/v1/res/" + p).Order(), Fetched().Order());
        foreach (var kv in files) Assert.Equal(kv.Value, File.ReadAllBytes(Res(kv.Key)));
        static IEnumerable<string> Hashes(IEnumerable<string> lines) => lines.Select(l => string.Join(",", l.Split(',').Take(2))).Order();
        Assert.Equal(Hashes(Encoding.ASCII.GetString(List(files)).Split('\n')), Hashes(File.ReadAllLines(Res("DriverVersion_local.txt"))));
        // At some frame the sampled progress is strictly between 40 and 72.
        Assert.Contains(progress, p => p > 40f && p < 72f);

        Fresh();
        Assert.True(Run());
        // Once the local list matches the server's, the relaunch requests only the config and the
        // server list.
        Assert.Equal(new[] { "/config.txt", "/v1/res/DriverVersion.txt" }, server.Requests);
    }

    [Fact]
    public void SizeMismatch_WarnsAndProceeds()
    {
        var list = server.Root + "/v1/res/DriverVersion.txt";
        // Rewrites the size field of the GameVersion line, e.g.
        // GameVersion.assetbundle,<md5>,<length>,1 becomes GameVersion.assetbundle,<md5>,1,1; the
        // download still goes ahead and is kept.
        File.WriteAllText(list, Regex.Replace(File.ReadAllText(list), @"^(GameVersion\.assetbundle,\w+),\d+", "$1,1", RegexOptions.Multiline));
        Assert.True(Run());
        Assert.Contains(log, m => m.Contains("文件大小不一致") && m.Contains(GameVer));
        Assert.Equal(files[GameVer], File.ReadAllBytes(Res(GameVer)));
    }

    [Fact]
    public void CritFiles_TamperedAreDownloadedAgain()
    {
        Assert.True(Run());
        // Both files are overwritten with one byte; the next launch fetches exactly these two, in
        // this order, and does not fetch the untouched view again.
        File.WriteAllText(Res(GameVer), "x");
        File.WriteAllText(Res(Dll), "x");
        Fresh();
        Assert.True(Run());
        Assert.Equal(new[] { "/v1/res/" + GameVer, "/v1/res/" + Dll }, Fetched());
        Assert.Equal(files[GameVer], File.ReadAllBytes(Res(GameVer)));
        Assert.Equal(files[Dll], File.ReadAllBytes(Res(Dll)));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void GameStart_UMainOnMainCamera_FromAssemblyOrDllBundle(bool loadDll)
    {
        Assert.True(Run(loadDll));
        Assert.True(driver == null);
        Assert.Equal("UGameStart", Application.loadedLevelName);
        Assert.Equal("92.00%", ProgInfo().text);
        var asm = Camera.main.GetComponents<MonoBehaviour>().Single(c => c.GetType().Name == "UMain").GetType().Assembly;
        Assert.Same(Global.assembly, asm);
        // With loadDll, UMain comes from the assembly loaded out of the bundle, which is a
        // separate copy. The shader runtime statics are therefore read by reflection from that
        // copy.
        Assert.Equal(loadDll, asm != typeof(UMain).Assembly);
        var runtime = asm.GetType("ShaderUtils.ShaderRuntime");
        Assert.Equal("DefaultShaderLoader", runtime.GetField("loader").GetValue(null)?.GetType().Name);
        Assert.True((bool)runtime.GetField("inGameRuntime").GetValue(null));
    }

    [Theory]
    [InlineData("/config.txt", "1000")]
    [InlineData("/v1/res/DriverVersion.txt", "1001")]
    [InlineData("/v1/res/" + GameVer, "1003")]
    public void FailedDownload_ConfirmFirstButtonRetriesTheStep(string path, string code)
    {
        // Each case breaks one step and expects its code once: config 1000, version list 1001, a
        // bundle 1003. The answer unbreaks the path and picks 1, so the retried step succeeds.
        server.Broken[path] = true;
        Console.SetIn(new Answer(() => { server.Broken.Clear(); return "1"; }));
        Assert.True(Run());
        Assert.Equal(new[] { code }, Confirms());
    }

    [Fact]
    public void VersionFileNotWritten_ConfirmFirstButtonDownloadsAgain()
    {
        // A driver_conf with the current version keeps res/, so the directory blocking
        // DriverVersion.txt is there when the list is written. The write fails with 1002; the
        // answer deletes the directory and picks 1, and the list is downloaded again.
        Write(dataDir + "/persistent/driver_conf", Encoding.UTF8.GetBytes("{\"lastVersionName\":\"1.0\"}"));
        Directory.CreateDirectory(Res("DriverVersion.txt"));   // the file cannot be written
        Console.SetIn(new Answer(() => { Directory.Delete(Res("DriverVersion.txt")); return "1"; }));
        Assert.True(Run());
        Assert.Equal(new[] { "1002" }, Confirms());
        Assert.Equal(2, server.Requests.Count(p => p == "/v1/res/DriverVersion.txt"));
    }

    [Fact]
    public void Downloader_NoRetry_OneAttemptThenFailure()
    {
        server.Broken["/config.txt"] = true;
        string failed = null;
        // With retry off, the broken URL is requested once and the failure callback receives it.
        new Task(Downloader.instance.DownloadFile(server.Url + "/config.txt", false, www => { }, (url, error) => failed = url, null, 3f, 0));
        Assert.True(EngineHost.RunUntil(() => failed != null, 5f));
        Assert.Equal(new[] { "/config.txt" }, server.Requests);
    }

    [Fact]
    public void DllLoadFailure_RetryThenSecondButtonQuits()
    {
        // Without an update, res/ has no code bundle. The first 1005 prompt is answered 1 and the
        // load fails again; the second prompt reads end of input and the run ends with a quit
        // request.
        Console.SetIn(new StringReader("1\n"));
        Assert.False(Run(loadDll: true, checkUpdate: false));
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(new[] { "1005", "1005" }, Confirms());
    }

    [Theory]
    [InlineData(CheckAppVersionResult.Good, "", "started")]
    [InlineData(CheckAppVersionResult.OnInReview, "", "started")]
    [InlineData(CheckAppVersionResult.OnNetError, "1103", "started")]
    [InlineData(CheckAppVersionResult.OnCancelForceUpdate, "", "quit")]
    [InlineData(CheckAppVersionResult.OnForceUpdateLoading, "", "waits")]
    public void CheckAppVersion_EachResult(CheckAppVersionResult result, string code, string outcome)
    {
        SDKProxy.instance.sdkEnabled = true;
        SDKProxy.instance.checkAppVersionResult = result;
        // The answer resets the SDK result to Good and picks 1, so a retried net error goes on to
        // start. The forced-update case gets only 0.5 s and must neither start nor quit.
        Console.SetIn(new Answer(() => { SDKProxy.instance.checkAppVersionResult = CheckAppVersionResult.Good; return "1"; }));
        bool started = Run(timeout: outcome == "waits" ? 0.5f : 10f);
        Assert.Equal(outcome, started ? "started" : EngineHost.QuitRequested ? "quit" : "waits");
        Assert.Equal(code == "" ? new string[0] : new[] { code }, Confirms());
        Assert.Equal(result == CheckAppVersionResult.OnInReview, Driver.InReview);
        Assert.Equal(started && !Driver.InReview, server.Requests.Contains("/v1/res/DriverVersion.txt"));
    }

    [Fact]
    public void NoCheckUpdate_NothingDownloaded_PublicUrls_GameStarts()
    {
        Assert.True(Run(checkUpdate: false));
        // No request at all, yet the URLs are still built from the dev file's root with the public
        // directory, and the shipped view stays.
        Assert.Empty(server.Requests);
        Assert.Equal(server.Url + "/public/res", Global.urlList.updateUrl);
        Assert.StartsWith("UDriverLoadView", ProgInfo().transform.parent.name);
        Assert.Equal("92.00%", ProgInfo().text);
    }
}
