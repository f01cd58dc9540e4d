/*
 * Runs the game's helper libraries the way their callers do and checks what they leave behind: log
 * lines, digests, ciphertext, serialized files, resolved addresses, coroutine progress, version
 * lists and UI objects. Logging is observed two ways: by reading the driver log file back, and by
 * collecting the engine's log through a registered callback. Tests that expect error lines first
 * add ERROR to SimpleLogger.instance's level mask. Time-based helpers are stepped with Frames from
 * SceneTest. The DriverVersionMgr tests write the server and local lists under FileUtils.resRoot,
 * then call Init to read them, and the singleton keeps its state between calls.
 */
using System.Collections;
using System.Net;
using System.Text;
using Plugins.UpdateSys;
using Plugins.Utils;
using Plugins.XG;
using Plugins.XG.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Library calls: the plugins and helpers as the Driver and the game call them.
public class LibraryTests : SceneTest
{
    // SimpleLogger.instance opened its log file and registered its log callback at its first use, under the data path
    // of whichever test came first; EngineHost.Reset has cleared that callback since. Its private constructor is that
    // first use: run it here, under this test's persistentDataPath.
    static SimpleLogger NewLogger()
    {
        _ = SimpleLogger.instance;   // the shared logger first: made later, on its first use, its callback would replace this one's
        // Passing true lets Activator call the non-public constructor, so each call yields a new
        // logger separate from SimpleLogger.instance; tests log through the returned object.
        return (SimpleLogger)Activator.CreateInstance(typeof(SimpleLogger), true);
    }

    string LogText()
    {
        // FileShare.ReadWrite lets this open succeed while another handle still has the file open
        // for writing.
        var fs = new FileStream(Application.persistentDataPath + "/log/log_driver.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        // Disposing the reader also closes the FileStream it wraps.
        using (var r = new StreamReader(fs)) return r.ReadToEnd();
    }

    // The engine's log as a handler sees it: what the shared SimpleLogger.instance reports shows here with its flag.
    static List<string> EngineLog()
    {
        var seen = new List<string>();
        // Only the message text is kept; the stack trace and log type are dropped. The list is
        // empty when returned and fills as later messages arrive, so callers register before they
        // log.
        Application.RegisterLogCallback((m, s, t) => seen.Add(m));
        return seen;
    }

    /// <summary>
    /// The [INFO] line must start with a timestamp in year-month-day hour:minute:second,millisecond
    /// form, and the engine warning must appear under SYS_WARNING.
    /// </summary>
    [Fact]
    public void SimpleLogger_WritesLinesAndCapturesEngineLog()
    {
        var log = NewLogger();
        log.Info("hello {0}", 7);
        Debug.LogWarning("engine says");
        var text = LogText();
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d,\d{3} \[INFO\]: .*hello 7\n", text);
        Assert.Contains(" [SYS_WARNING]: engine says\n", text);
        Assert.Single(text.Split('\n'), l => l.Contains("hello 7")); // its own line is not captured again
    }

    [Fact]
    public void SimpleLogger_LevelFilterAndBadFormat()
    {
        var log = NewLogger();
        // With only WARNING and EXCEPT set, the logger's own Info and Error calls and the engine's
        // Log and LogError are dropped, while the engine exception still gets through as
        // SYS_EXCEPT.
        log.CurrentLogLevels = LogLevel.WARNING | LogLevel.EXCEPT;
        log.Info("info-x");
        log.Error("error-x");
        log.Warning("warn {0}", "x");
        Debug.Log("debug-y");
        Debug.LogError("error-y");
        Debug.LogException(new InvalidOperationException("boom"));
        log.CurrentLogLevels = LogLevel.ERROR;
        // Two placeholders with one argument: the expected result is a logged FormatException at
        // ERROR rather than an exception escaping the call.
        log.Error("{0} {1}", "one argument");
        var text = LogText();
        Assert.Matches(@"\[WARNING\]: .*warn x\n", text);
        Assert.Contains(" [SYS_EXCEPT]: InvalidOperationException: boom", text);
        Assert.Contains(" [ERROR]: System.FormatException", text);
        // error-x is absent because ERROR was not in the mask when it was logged, even though
        // ERROR is switched on afterwards.
        foreach (var filtered in new[] { "info-x", "error-x", "debug-y", "error-y" }) Assert.DoesNotContain(filtered, text);
    }

    [Fact]
    public void SimpleLogger_NoLogFileOrDiskFull_LoggingGoesOn()
    {
        string logDir = Application.persistentDataPath + "/log";
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(logDir, "");   // log/ cannot be made
        var log = NewLogger();
        // With no file to write to, the line still reaches the engine log with CustomLogFlag in
        // front.
        var seen = EngineLog();
        log.Info("still here");
        Assert.Contains(seen, m => m.StartsWith(SimpleLogger.CustomLogFlag) && m.Contains("still here"));

        File.Delete(logDir);
        Directory.CreateDirectory(logDir);
        // Writes through this link fail for lack of space, so the logger gets a file it can open
        // but never write to.
        File.CreateSymbolicLink(logDir + "/log_driver.txt", "/dev/full");
        log = NewLogger();
        log.Info("no room");   // the write fails: its error goes to the engine's log, not back into the file
        // A second call after the failure must also return normally; nothing is asserted here
        // beyond not throwing.
        log.Warning("still no room");
    }

    [Fact]
    public void ApmSimpleLogger_Error_ReportsServer0Uid0AndVersionCode()
    {
        // ERROR is added to the shared logger's mask so the report reaches the engine log; the
        // version code is set to 12 and restored in the finally block whatever happens.
        SimpleLogger.instance.CurrentLogLevels |= LogLevel.ERROR;
        var seen = EngineLog();
        var sdk = SDKProxy.instance;
        int code = sdk.versionCode;
        sdk.versionCode = 12;
        ApmSimpleLogger.instance.server_id = 5; // overwritten by each report
        ApmSimpleLogger.instance.uid = "u";
        try { ApmSimpleLogger.Error(1001, "down"); }
        finally { sdk.versionCode = code; }
        // server_id and uid read 0 despite the values set just above, and game_version shows the
        // 12 in parentheses.
        Assert.Contains(seen, m => m.StartsWith(SimpleLogger.CustomLogFlag)
            && m.Contains(" [ERROR]: [APM] code: 1001, server_id: 0, uid: 0, game_version: (12), msg: down"));
    }

    /// <summary>
    /// Get returns lower-case hex for strings, byte arrays and streams alike, while Verify accepts
    /// the expected digest in upper case.
    /// </summary>
    [Fact]
    public void MD5Hash_GetAndVerifyStringsBytesStreams()
    {
        const string abc = "900150983cd24fb0d6963f7d28e17f72";
        var bytes = Encoding.UTF8.GetBytes("abc");
        Assert.Equal(abc, MD5Hash.Get("abc"));
        Assert.Equal(abc, MD5Hash.Get(bytes));
        Assert.Equal(abc, MD5Hash.Get(new MemoryStream(bytes)));
        Assert.True(MD5Hash.Verify("abc", abc.ToUpperInvariant()));
        Assert.True(MD5Hash.Verify(bytes, abc.ToUpperInvariant()));
        Assert.True(MD5Hash.Verify(new MemoryStream(bytes), abc.ToUpperInvariant()));
        // One changed character must fail verification against the digest of "abc".
        Assert.False(MD5Hash.Verify("abd", abc));
    }

    [Fact]
    public void DESCrypto_EncryptDecryptWithKeyAndGenerateKey()
    {
        var key = Encoding.ASCII.GetBytes("12345678");
        var enc = DESCrypto.Encrypt(Encoding.ASCII.GetBytes("hello"), key);
        Assert.Equal("b31a98651ab0abe4", Convert.ToHexStringLower(enc)); // DES-CBC, IV = key, PKCS#7 (as openssl gives)
        Assert.Equal("hello", Encoding.ASCII.GetString(DESCrypto.Decrypt(enc, key)));
        // 28 bytes span several 8-byte DES blocks, so the round trip covers padding beyond a
        // single block.
        var longer = Encoding.ASCII.GetBytes("more than two blocks of text");
        Assert.Equal(longer, DESCrypto.Decrypt(DESCrypto.Encrypt(longer, key), key));
        // GenerateKey must give 8 bytes and differ between two calls.
        var generated = DESCrypto.GenerateKey();
        Assert.Equal(8, generated.Length);
        Assert.NotEqual(generated, DESCrypto.GenerateKey());
    }

    [Fact]
    public void SerializerUtils_SerializeToFileAndBack()
    {
        var path = dataDir + "/urls.bin";
        SerializerUtils.Serialize(new UrlList { updateUrl = "http://host/res" }, path);
        // binaryDerialize returns an object; IsType checks its runtime type before the field is
        // read.
        var back = Assert.IsType<UrlList>(SerializerUtils.binaryDerialize(File.ReadAllBytes(path)));
        Assert.Equal("http://host/res", back.updateUrl);
    }

    [Fact]
    public void SerializerUtils_NullObjectBadBytesAndBadPathAreLogged()
    {
        SimpleLogger.instance.CurrentLogLevels |= LogLevel.ERROR;
        var seen = EngineLog();
        var path = dataDir + "/null.bin";
        // A null object writes no file and logs an error that names the path.
        SerializerUtils.Serialize(null, path);
        Assert.False(File.Exists(path));
        Assert.Contains(seen, m => m.Contains("空对象不可进行序列化") && m.Contains(path));
        // Three arbitrary bytes are not a readable stream: the result is null and the failure is
        // logged.
        Assert.Null(SerializerUtils.binaryDerialize(new byte[] { 1, 2, 3 }));
        Assert.Contains(seen, m => m.Contains("基于二进制反序列化失败"));
        // A path into missing directories logs the failure instead of throwing.
        SerializerUtils.Serialize(new UrlList(), dataDir + "/no/such/dir/x.bin");
        Assert.Contains(seen, m => m.Contains("序列化对象失败"));
    }

    [Fact]
    public void NetUtils_IPLiteralAndUrlHost()
    {
        // A literal IP address comes back as it is, and a URL is reduced to its host before the
        // address is taken; localhost resolves to a loopback address in both forms.
        Assert.Equal("127.0.0.1", NetUtils.GetIPAddrStr("127.0.0.1"));
        Assert.Equal("127.0.0.1", NetUtils.GetIPAddrStr("http://127.0.0.1:8000/res/config.txt"));
        Assert.True(IPAddress.IsLoopback(NetUtils.GetIPAddr("http://localhost:8000/res/config.txt")));
        Assert.True(IPAddress.IsLoopback(NetUtils.GetIPAddr("localhost")));
    }

    [Fact]
    public void NetUtils_UnknownHostGivesEmptyAndIsLogged()
    {
        SimpleLogger.instance.CurrentLogLevels |= LogLevel.ERROR;
        var seen = EngineLog();
        // The .invalid top-level name is reserved and does not resolve, so the string form gives
        // "" and the address form null, each with the SocketException logged at ERROR.
        Assert.Equal("", NetUtils.GetIPAddrStr("http://no-such-host.invalid/config.txt"));
        Assert.Null(NetUtils.GetIPAddr("no-such-host.invalid"));
        Assert.Contains(seen, m => m.Contains("[ERROR]") && m.Contains("SocketException"));
    }

    [Fact]
    public void Task_RunPauseUnpauseStopAndNaturalEnd()
    {
        int n = 0;
        var ends = new List<bool>();
        IEnumerator Loop() { while (true) { n++; yield return null; } }
        var task = new Task(Loop());
        task.Finished += ends.Add;
        Frames(2);
        Assert.Equal(3, n); // the first step runs at once, then one a frame
        // While paused, the task still counts as Running but runs no steps: n stays 3 over two
        // frames.
        task.Pause();
        Frames(2);
        Assert.Equal(3, n);
        Assert.True(task.Paused && task.Running);
        task.Unpause();
        Frames(1);
        Assert.Equal(4, n);
        // Stop ends the coroutine before its next step and raises Finished once, with true.
        task.Stop();
        Frames(1);
        Assert.Equal(4, n);
        Assert.False(task.Running);
        Assert.Equal(new[] { true }, ends);

        // TwoFrames ends on its own after two yields, and its Finished reports false, which tells
        // a natural end from a Stop.
        IEnumerator TwoFrames() { yield return null; yield return null; }
        var ending = new Task(TwoFrames());
        ending.Finished += ends.Add;
        Frames(3);
        Assert.False(ending.Running);
        Assert.Equal(new[] { true, false }, ends);
    }

    [Fact]
    public void CoroutineMgr_RunsACoroutineAnotherWaitsOnAcrossASceneLoad()
    {
        var log = new List<string>();
        IEnumerator Inner() { log.Add("inner"); yield return new WaitForSeconds(0.2f); log.Add("inner done"); }
        // Outer yields what StartCorountine returns, so it resumes only after Inner has finished.
        IEnumerator Outer() { yield return CoroutineMgr.instance.StartCorountine(Inner()); log.Add("outer"); }
        var task = new Task(Outer());
        // The scene load starts at the same time, so both coroutines must keep running across it.
        Application.LoadLevelAsync("UGameStart");
        Frames(3);
        // After three frames Inner has logged its start, but its 0.2 s wait has not ended.
        Assert.Equal(new[] { "inner" }, log);
        Frames(10);
        Assert.Equal(new[] { "inner", "inner done", "outer" }, log);
        Assert.False(task.Running);
    }

    // DriverVersionMgr is a singleton that reads both lists under FileUtils.resRoot (persistentDataPath/res) at Init.
    static DriverVersionMgr VersionMgr(string server, string local)
    {
        FileUtils.CreateOrWriteTxtFile(FileUtils.resRoot + "/DriverVersion.txt", server);
        // A null local list leaves whatever file is already there; the second half of the
        // MarkUpdated test relies on the list written by its first half.
        if (local != null) FileUtils.CreateOrWriteTxtFile(FileUtils.resRoot + "/DriverVersion_local.txt", local);
        var mgr = DriverVersionMgr.instance;
        // The flag is set on every call because the singleton keeps it from earlier use, and Init
        // runs after the files are written so it reads the new lists.
        mgr.isCheckVersion = true;
        mgr.Init();
        return mgr;
    }

    static string LocalList() => File.ReadAllText(FileUtils.resRoot + "/DriverVersion_local.txt");

    static string[] ToUpdate(DriverVersionMgr mgr, out int size)
    {
        // Paths come back in the order CollectNeedToUpdateFiles gives them, and size returns the
        // total size of those entries.
        mgr.CollectNeedToUpdateFiles(out var list, out size);
        return list.Select(e => e.filePath).ToArray();
    }

    [Fact]
    public void DriverVersionMgr_CollectsChangedFilesAndMarksThemUpdated()
    {
        // a.ab's hashes differ only in case and count as equal; b.ab is missing locally, so only
        // it is listed, with its size of 250.
        var mgr = VersionMgr("a.ab,AAAA,100,1\r\nb.ab,bbbb,250,2\r\n", "a.ab,aaaa,100,1");
        Assert.Equal(new[] { "b.ab" }, ToUpdate(mgr, out int size));
        Assert.Equal(250, size);
        mgr.MarkUpdated("b.ab");
        // MarkUpdated appends the server entry for b.ab and rewrites the file with \n separators
        // and no trailing newline.
        Assert.Equal("a.ab,aaaa,100,1\nb.ab,bbbb,250,2", LocalList());
        // Re-reading both lists after the write leaves nothing to update and a total of 0.
        mgr.Init();
        Assert.Empty(ToUpdate(mgr, out size));
        Assert.Equal(0, size);
    }

    [Fact]
    public void DriverVersionMgr_SkipsMalformedLinesAndComparesHashesInEitherCase()
    {
        string md5OfA = MD5Hash.Get("a").ToUpperInvariant();
        // a.ab carries the upper-case digest of "a" with size 1. Per the assertions below, the
        // lines skipped are the blank line, the line without commas, b.ab with three fields, c.ab
        // and g.ab with non-numeric fields, d with five fields, and f.ab with an empty last field.
        var mgr = VersionMgr("a.ab," + md5OfA + ",1,1\r\n\r\nnocomma\r\nb.ab,x,2\r\nc.ab,x,big,3\r\nd,x,1,1,1\r\n"
            + "e.ab,EEEE,5,1\r\nf.ab,x,1,\r\ng.ab,x,1,svn\r\ne.ab,ffff,6,1", "");
        Assert.Equal(new[] { "a.ab", "e.ab" }, ToUpdate(mgr, out int size)); // an empty local list: all of them
        // 1 for a.ab plus 6 for e.ab's last line; the earlier size of 5 is not counted.
        Assert.Equal(7, size); // a repeated path keeps its last line
        Assert.False(mgr.IsNeedToUpdate("b.ab") || mgr.IsNeedToUpdate("c.ab") || mgr.IsNeedToUpdate("nocomma") || mgr.IsNeedToUpdate("f.ab") || mgr.IsNeedToUpdate("g.ab"));
        // GenVersion of the bytes of "a" matches the upper-case digest listed for a.ab, so the
        // comparison ignores case.
        Assert.True(mgr.IsTheSameVersionWithServer("a.ab", DriverVersionEntry.GenVersion(Encoding.UTF8.GetBytes("a"))));
        // FFFF matches the last e.ab hash, ffff; the earlier EEEE no longer counts.
        Assert.True(mgr.IsTheSameVersionWithServer("e.ab", "FFFF"));
        Assert.False(mgr.IsTheSameVersionWithServer("e.ab", "EEEE"));
        // An unknown path is never the same version, and its server version is null.
        Assert.False(mgr.IsTheSameVersionWithServer("zz.ab", null));
        Assert.Null(mgr.GetServerVersion("zz.ab"));
    }

    [Fact]
    public void DriverVersionMgr_MarkUpdatedKeepsLocalSizeAndSkipsUnknownAndCheckOff()
    {
        // a.ab's hash changes from old to new1, while b.ab differs only in case, so only a.ab is
        // listed.
        var mgr = VersionMgr("a.ab,new1,10,9\nb.ab,bbbb,20,2", "a.ab,old,1,1\nb.ab,BBBB,20,2");
        Assert.Equal(new[] { "a.ab" }, ToUpdate(mgr, out _));
        // An unknown path leaves the local list unchanged.
        mgr.MarkUpdated("nope.ab");
        Assert.Equal("a.ab,old,1,1\nb.ab,BBBB,20,2", LocalList());
        mgr.MarkUpdated("a.ab");
        Assert.Equal("a.ab,new1,1,1\nb.ab,BBBB,20,2", LocalList()); // only the hash of an existing entry changes
        Assert.Empty(ToUpdate(mgr, out _));

        // No local list is written here, so the file from above stays and c.ab is only on the
        // server.
        mgr = VersionMgr("c.ab,cccc,30,1", null);
        try
        {
            // With checking switched off after Init, nothing needs an update, any hash counts as
            // the server's, and MarkUpdated writes nothing; the finally block switches checking
            // back on for the singleton's next user.
            mgr.isCheckVersion = false;
            Assert.False(mgr.IsNeedToUpdate("c.ab"));
            Assert.Empty(ToUpdate(mgr, out int size));
            Assert.True(mgr.IsTheSameVersionWithServer("c.ab", "other"));
            mgr.MarkUpdated("c.ab");
            Assert.Equal("a.ab,new1,1,1\nb.ab,BBBB,20,2", LocalList());
        }
        finally { mgr.isCheckVersion = true; }
    }

    // DriverLoadingBG makes its object at first use and keeps it (DontDestroyOnLoad), so only this test may use it:
    // EngineHost.Reset destroys it with the scene.
    [Fact]
    public void DriverLoadingBG_SetParentSetBGAndDispose()
    {
        var root = new GameObject("UIRoot").transform;
        // ProgInfo is the only child before the background is added; GetChild(0) below then
        // expects the background in front of it.
        new GameObject("ProgInfo").transform.SetParent(root);
        var bg = DriverLoadingBG.instance;
        bg.SetParent(root);
        var go = root.GetChild(0);
        Assert.Equal("DriverLoadingBG", go.name);
        // Its local scale must be one after reparenting.
        Assert.Equal(Vector3.one, go.localScale);
        var tex = new Texture2D(4, 4);
        bg.SetBG(tex);
        var image = go.GetComponent<RawImage>();
        Assert.Same(tex, image.texture);
        var rect = image.rectTransform;
        // Anchors from zero to one, with zero position and size delta, stretch the image over the
        // whole parent.
        Assert.Equal((Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero), (rect.anchorMin, rect.anchorMax, rect.anchoredPosition, rect.sizeDelta));
        bg.Dispose();
        // Destroy takes effect at the end of the frame, so one frame passes before the check.
        Frames(1);
        // Unity's == reports true against null for a destroyed object.
        Assert.True(go == null);
        // Only ProgInfo is left under the root.
        Assert.Equal(1, root.childCount);
    }
}
