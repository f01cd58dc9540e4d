/*
 * Boots the game and hands it over to the game code. Awake reads the dev config, sets the log
 * levels and copies the inspector flags into Global. Start shows a loading view and then either
 * waits for the SDK's app-version check, which answers through callback_checkAppVersion, or runs
 * HandleDrive directly. HandleDrive works in a fixed order: resolve the config URLs, clear
 * persistent resources if the version name changed, fetch the server driver version file, download
 * out-of-date files, re-verify the game version and DLL files, load the game assembly, then load
 * scene UGameStart and attach UMain. Each download failure shows a retry/exit dialog whose retry
 * runs the same closure again, while the waiting coroutine polls a flag every frame.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Plugins;
using Plugins.XG.Utils;
using Plugins.UpdateSys;
using Plugins.Utils;

/// <summary>
/// 这是一个游戏中不可能通过文件替换来更新的脚本！！禁止修改该脚本。
/// 
/// 该脚本的功能是作为driver运行。
/// 
/// 只是作为游戏资源的备份、游戏代码的备份，不加载游戏资源
/// 
/// </summary>

public class Driver : MonoBehaviour
{
    /// <summary>
    /// When true, the game code comes from DllFilePath through LoadDll; when false, the assembly
    /// named "Assembly-CSharp" is loaded by name instead.
    /// </summary>
    public bool isLoadDll;
    /// <summary>
    /// When true, Awake deletes FileUtils.root after the dev config has already been read.
    /// </summary>
    public bool isClearPersistentDataPath;
    /// <summary>
    /// Awake forces this to false whenever isCheckUpdate is set, then publishes it to
    /// Global.ignorePersistentAssetFiles.
    /// </summary>
    public bool ignorePersistentAssetFiles;
    /// <summary>
    /// The loading view is parented here, both at startup and when an updated view is reloaded.
    /// </summary>
    public RectTransform driverUIParent;
    /// <summary>
    /// Awake marks this camera's GameObject as persistent, so it outlives the scene load in
    /// GameStart.
    /// </summary>
    public Camera driverUICamera;

    /// <summary>
    /// Gates the config download and all update and verification steps; when false, HandleDrive
    /// jumps straight to loading the code.
    /// </summary>
    public bool isCheckUpdate = true;
    public string SDKSid = "1";
    /// <summary>
    /// Copied to Global.showLoginView, but Awake overrides it to false when the SDK is enabled.
    /// </summary>
    public bool showLoginView = true;

    /// <summary>
    /// Static, and set only on the OnInReview answer; it makes HandleDrive skip the update steps
    /// even when isCheckUpdate is true.
    /// </summary>
    public static bool InReview = false;

    void Awake()
    {
        // The camera and UI parent are made persistent first, so the loading view survives scene
        // changes.
        DontDestroyOnLoad(driverUICamera.gameObject);
        DontDestroyOnLoad(driverUIParent.gameObject);
        // The dev config must be read first, because the log level here and the URL overrides in
        // HandleUrlList depend on it.
        DriverDevConfigMgr.instance.ReadDevConfigFile();

        //////////////////////////////////////////////
        // 设置SimpleLogger的LogLevels值
        if(!DriverDevConfigMgr.instance.hasLogLevel)
        {
            //如果没有配置，不检查该配置是否存在：定制包的值
            SimpleLogger.instance.CurrentLogLevels = LogLevel.DEBUG
                | LogLevel.WARNING | LogLevel.ERROR | LogLevel.EXCEPT | LogLevel.CRITICAL;
        }
        else
        {
            // The configured integer is cast directly to the LogLevel flags.
            SimpleLogger.instance.CurrentLogLevels = (LogLevel)DriverDevConfigMgr.instance.logLevel;
        }

        //////////////////////////////////////////////
        if (isCheckUpdate)
        {
            // When updating, persistent files are the ones being updated, so they may not be
            // ignored.
            ignorePersistentAssetFiles = false;
        }
        Global.ignorePersistentAssetFiles = ignorePersistentAssetFiles;
        SimpleLogger.instance.Warning("@@@@@@ [Driver settings] isLoadDll: {0}, isCheckUpdate: {1}, isClearPersistentDataPath: {2}, ignorePersistentAssetFiles: {3}",
            isLoadDll, isCheckUpdate, isClearPersistentDataPath, ignorePersistentAssetFiles);

        // A DLL load without an update check first deletes any previously downloaded DLL under
        // resRoot.
        if (isLoadDll && !isCheckUpdate)
        {
            string filePath = string.Format("{0}/{1}", FileUtils.resRoot, DriverCommPaths.DllFilePath);
            FileUtils.DeleteFile(filePath);
        }

        Application.targetFrameRate = Global.defaultFrame;

        DontDestroyOnLoad(this.gameObject); 

        if(isClearPersistentDataPath)
        {
            FileUtils.DeleteDir(FileUtils.root, true);
        }

        Global.showLoginView = showLoginView;
        Global.account = SDKSid;
        Global.isCheckUpdate = isCheckUpdate;

        Debug.LogWarningFormat("################Driver.Awake->, Global.account: {0}", Global.account);

        // Mirrors the update flag into the version manager.
        DriverVersionMgr.instance.isCheckVersion = Global.isCheckUpdate;

        // With the SDK present, its own flow replaces the built-in login view; without it,
        // sdkPlatform gets a fixed string.
        if (SDKProxy.instance.isSDKEnabled())
        {
            Global.showLoginView = false;
        }
        else
        {
            Global.sdkPlatform = "4399";
        }

        SimpleLogger.instance.Warning("@@@@@@ version name: {0}, version code: {1}", SDKProxy.instance.getVersionName(), SDKProxy.instance.getVersionCode());
    }

    void Start()
    {
        // Runs OnStart as a coroutine so the loader can yield across frames.
        StartCoroutine(OnStart());
    }

    IEnumerator OnStart()
    {
        // The loading view is shown first so that later UpdateProgress calls have a view to drive.
        yield return StartCoroutine(ShowDriverLoadUI());

        // Sets the SDK's default callback object to "driver" before the version check, which
        // answers asynchronously.
        SDKProxy.instance.setDefaultCallbackGameObj("driver");
        if (SDKProxy.instance.isSDKEnabled())
        {
            SimpleLogger.instance.Info("正在检查游戏安装包版本");
            // HandleDrive is not started on this path; callback_checkAppVersion starts it once the
            // check reports back.
            SDKProxy.instance.checkAppVersion();
        }
        else
        {
            StartCoroutine(HandleDrive());
        }

        yield return true;
    }

    IEnumerator ShowDriverLoadUI()
    {
        SimpleLogger.instance.Info("显示DriverLoad UI");

        string loadViewFilePath = DriverCommPaths.DriverLoadViewPath;
        // The instantiated prefab becomes the DriverLoadView, starting at progress 0.
        SimpleLoader.OnLoaded onLoadViewLoaded = delegate(Object obj, WWW www)
        {
            GameObject go = (GameObject)Object.Instantiate(obj);
            DriverLoadView.instance.Init(go);
            DriverLoadView.instance.SetParent(driverUIParent);
            DriverLoadView.instance.UpdateProgress(0);
        };

        // A failure here only logs the error, and the flow continues without an initialised view.
        SimpleLoader.OnLoadFailed onLoadViewLoadFailed = delegate(string msg)
        {
            SimpleLogger.instance.Error("LoadView加载失败，url：{0}", loadViewFilePath);
        };

        yield return StartCoroutine(SimpleLoader.instance.Load(loadViewFilePath, onLoadViewLoaded, onLoadViewLoadFailed));
        yield return true;
    }

    IEnumerator HandleDrive()
    {
        //确认config文件的地址
        yield return StartCoroutine(HandleUrlList());
        
        SimpleLogger.instance.Warning("是否更新代码: {0}, inReview: {1}", isCheckUpdate, InReview);
        // Update steps are skipped while InReview, and progress jumps straight to 86.
        if (isCheckUpdate && !InReview)
        {
            //处理当前版本是否需要清空游戏资源（当版本有改动时）
            yield return StartCoroutine(CheckAndHandleClearPersistentDataPath());
            DriverLoadView.instance.UpdateProgress(20f);

            //下载服务器的driver版本信息
            yield return StartCoroutine(DownloadDriverVersionFile());
            DriverLoadView.instance.UpdateProgress(36f);

            //初始化driver的版本，查看是否需要更新driver
            SimpleLogger.instance.Info("DriverVersionMgr初始化");
            DriverVersionMgr.instance.Init();
            DriverLoadView.instance.UpdateProgress(40f);

            //更新driver资源（包括游戏逻辑代码）
            yield return StartCoroutine(UpdateDriverReses(40,32));
            DriverLoadView.instance.UpdateProgress(72f);

            //验证重要的文件是否已更新，修改Drivero中加载的文件导致的破解（perserverdataPath中的文件小于apk中的文件的版本，导致加载较小的文件）
            yield return StartCoroutine(VerifyCritFiles());
            DriverLoadView.instance.UpdateProgress(86f);
        }
        else
        {
            DriverLoadView.instance.UpdateProgress(86f);
        }

        //加载游戏代码
        if (isLoadDll)
        {
            yield return StartCoroutine(LoadDll());
            DriverLoadView.instance.UpdateProgress(92f);
        }
        else
        {
            // Without an external DLL, the game types come from the assembly built into the app.
            Global.assembly = Assembly.Load("Assembly-CSharp");
            DriverLoadView.instance.UpdateProgress(92f);
        }

        //游戏启动
        yield return StartCoroutine(GameStart());
    }

    /// <summary>
    /// The order matters. updateRoot must be set before urlList.Init, and the configFileUrl
    /// override before the download. The updateUrl and updatePacakgeUrl overrides come after
    /// LoadConfig, so they take precedence over the downloaded values.
    /// </summary>
    IEnumerator HandleUrlList()
    {
        //设置update文件夹的根路径
        if (!string.IsNullOrEmpty(DriverDevConfigMgr.instance.updateRoot))
        {
            UrlList.updateRoot = DriverDevConfigMgr.instance.updateRoot;
        }
        Global.urlList.Init();

        //设置config文件的路径
        if(!string.IsNullOrEmpty(DriverDevConfigMgr.instance.configFileUrl))
        {
            Global.urlList.configFileUrl = DriverDevConfigMgr.instance.configFileUrl;
        }

        if(isCheckUpdate)
        {
            yield return StartCoroutine(DownloadConfigFile());
            DriverLoadView.instance.UpdateProgress(5f);
        }
        else
        {
            // Without update checks, LoadConfig is given an empty string instead of downloaded
            // content.
            Global.urlList.LoadConfig(string.Empty);
        }

        //根据引导服下载的config.txt文件，来确定update(资源、lua代码)的路径
        if(!string.IsNullOrEmpty(DriverDevConfigMgr.instance.updateUrl))
        {
            Global.urlList.updateUrl = DriverDevConfigMgr.instance.updateUrl;
        }

        //根据引导服下载的config.txt文件，来确定安装包的路径
        if(!string.IsNullOrEmpty(DriverDevConfigMgr.instance.updatePacakgeUrl))
        {
            Global.urlList.updatePacakgeUrl = DriverDevConfigMgr.instance.updatePacakgeUrl;
        }

        yield return true;
    }

    IEnumerator DownloadConfigFile()
    {
        SimpleLogger.instance.Info("下载UrlList的config文件");

        // Only the success callback sets this flag. On failure the user must retry or exit, so the
        // wait below can last until a retry succeeds.
        bool isConfigDownloaded = false;
        string configContent = null;
        SDKProxy.callback onDownloadConfigFile = null;
        // Declared as null first so the delegate can pass itself as the retry action.
        onDownloadConfigFile = delegate()
        {
            StartCoroutine(Downloader.instance.DownloadFile(Global.urlList.configFileUrl, true,
                delegate (WWW www)
                {
                    configContent = www.text;
                    isConfigDownloaded = true;
                },
                delegate (string realUrl, string errorMsg)
                {
                    string ip = NetUtils.GetIPAddrStr(realUrl);
                    string errorInfo = "config.txt下载失败，真实请求url："+realUrl+
                        "，错误信息："+errorMsg+
                        ", ip："+ip;
                    ApmSimpleLogger.Error(1000, errorInfo);

                    SimpleLogger.instance.Error(errorInfo);
                    SDKProxy.instance.showConfirm("提示"
                        , "配置文件下载失败，请检查网络并重试(1000)"
                        , "重试"
                        , "退出"
                        , onDownloadConfigFile
                        , SDKProxy.instance.exit);
                }));
        };

        // 先下载一次
        onDownloadConfigFile();

        // 等待对应的文件下载
        while (!isConfigDownloaded)
        {
            yield return null;
        }

        // The downloaded text is parsed only after the wait ends, so configContent is set by then.
        Global.urlList.LoadConfig(configContent);
        yield return true;
    }

    /// <summary>
    /// Compares the app's current version name with the one stored in the JSON driver conf file
    /// under FileUtils.root. When the file is missing, a new DriverConf is compared instead.
    /// </summary>
    IEnumerator CheckAndHandleClearPersistentDataPath()
    {
        string confFileRelativePath = DriverCommPaths.DriverConfFilePath;
        string confFileFullPath = string.Format("{0}/{1}", FileUtils.root, confFileRelativePath);

        DriverConf confObj = null;
        if(FileUtils.IsFileExists(confFileFullPath))
        {
            string content = FileUtils.ReadTxtFromFile(confFileFullPath);
            confObj = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<DriverConf>(content);
            SimpleLogger.instance.Warning("Driver配置文件已读取");
        }
        else
        {
            SimpleLogger.instance.Warning("Driver配置文件不存在");
        }

        string curVersionName = SDKProxy.instance.getVersionName();
        if(confObj == null)
        {
            confObj = new DriverConf();
        }

        //清空游戏资源目录
        Global.isVersionNameUpdated = (confObj.lastVersionName != curVersionName);
        // Example: stored "1.2.0" and current "1.3.0" clears resRoot and rewrites the conf with
        // "1.3.0", so the next launch on "1.3.0" takes the else branch.
        if (Global.isVersionNameUpdated)
        {
            SimpleLogger.instance.Warning("版本名称有更新（last: {0}, cur: {1}），清空持久化路径", confObj.lastVersionName, curVersionName);
            // The conf file is rewritten below whether or not clearing succeeded.
            if (!FileUtils.ClearDir(FileUtils.resRoot))
            {
                SimpleLogger.instance.Error("清空持久化目录中的资源失败");
            }
            else
            {
                SimpleLogger.instance.Warning("清空持久化目录中的资源成功");
            }

            //write to driver conf file
            confObj.lastVersionName = curVersionName;
            string content = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(confObj);
            FileUtils.CreateOrWriteTxtFile(confFileFullPath, content);

            SimpleLogger.instance.Warning("更新了driver_conf文件的内容");
        }
        else
        {
            SimpleLogger.instance.Warning("版本名称没有更新（{0}），不清空持久化路径", curVersionName);
        }

        yield return true;

    }

    IEnumerator DownloadDriverVersionFile()
    {
        SimpleLogger.instance.Info("下载DriverVersion文件");

        // Before downloading, the packaged version file is copied into resRoot if no local copy
        // exists yet.
        yield return StartCoroutine(HandleExtractDriverVerFileFromApk());

        //将持久化路径中的版本文件下载下来
        string filePath = DriverVersionMgr.instance.serverDriverVerFilePath;
        // The server copy sits at the same relative path under updateUrl.
        string url = string.Format("{0}/{1}", Global.urlList.updateUrl, filePath);

        //readerMgr下载对应的文件
        bool isUpdated = false;
        SDKProxy.callback onUpdateDriverVersionFile = null;
        onUpdateDriverVersionFile = delegate()
        {
            StartCoroutine(Downloader.instance.DownloadFile(url, true,
                delegate (WWW www)
                {
                    // The downloaded bytes are written under resRoot at the same relative path
                    // they have on the server.
                    string localPath = string.Format("{0}/{1}", FileUtils.resRoot, filePath);
                    // If the write fails, the retry repeats the whole download, not just the
                    // write.
                    if(FileUtils.CreateBinFile(localPath, www.bytes))
                    {
                        isUpdated = true;
                        SimpleLogger.instance.Info("下载DriverVersion并写入到本地成功");
                    }
                    else
                    {
                        string errorInfo = "下载DriverVersion成功、但写入本地失败，写入地址：" + localPath;
                        ApmSimpleLogger.Error(1002, errorInfo);

                        SimpleLogger.instance.Error(errorInfo);
                        SDKProxy.instance.showConfirm("提示"
                            , "写入版本文件失败，请检查存储空间并重试(1002)"
                            , "重试"
                            , "退出"
                            , onUpdateDriverVersionFile
                            , SDKProxy.instance.exit);
                    }
                    
                },
                delegate (string realUrl, string errorMsg)
                {
                    string ip = NetUtils.GetIPAddrStr(realUrl);
                    string errorInfo = "下载DriverVersion失败，真实请求url："+realUrl+
                        "，错误信息："+errorMsg+
                        "，ip："+ip;
                    ApmSimpleLogger.Error(1001, errorInfo);

                    SimpleLogger.instance.Error(errorInfo);
                    SDKProxy.instance.showConfirm("提示"
                        , "下载版本文件失败，请检查网络并重试(1001)"
                        , "重试"
                        , "退出"
                        , onUpdateDriverVersionFile
                        , SDKProxy.instance.exit);
                }));
        };

        // 先下载一次
        onUpdateDriverVersionFile();

        // 等待对应的文件下载
        while (!isUpdated)
        {
            yield return null;
        }
        
        yield return true;
    }

    IEnumerator HandleExtractDriverVerFileFromApk()
    {
        string localDriverVerFilePath = string.Format("{0}/{1}", FileUtils.resRoot, DriverVersionMgr.instance.localDriverVerFilePath);
        // An existing local copy is kept, so the package's file is only extracted the first time.
        if (FileUtils.IsFileExists(localDriverVerFilePath))
        {
            yield break;
        }

        string driverVerFilePath = DriverVersionMgr.instance.serverDriverVerFilePath;
        SimpleLoader.OnLoaded onLoaded = delegate(Object obj, WWW www)
        {
            FileUtils.CreateBinFile(localDriverVerFilePath, www.bytes);
        };

        SimpleLoader.OnLoadFailed onLoadFailed = delegate (string msg)
        {
            SimpleLogger.instance.Error("游戏包中不存在Driver版本文件，url：{0}", driverVerFilePath);
        };

        SimpleLogger.instance.Info("提取StreamingAssets目录中的DriverVersion.txt到持久化路径");
        // Copies the file from the game package into resRoot. If it is missing there, the error is
        // only logged and the flow continues.
        yield return StartCoroutine(SimpleLoader.instance.Load(driverVerFilePath, onLoaded, onLoadFailed, null, false));
    }

    /// <summary>
    /// Progress runs from baseProg to baseProg + updateProg in proportion to the bytes downloaded,
    /// weighted by the sizes recorded in the version entries.
    /// </summary>
    IEnumerator UpdateDriverReses(float baseProg, float updateProg)
    {
        SimpleLogger.instance.Info("更新driver下的所有资源");

        string loadViewFilePath = DriverCommPaths.DriverLoadViewPath;
        bool isNeedToChangeLoadView = false;
        // This is asked before any file is downloaded, so the answer reflects the state before the
        // update.
        if(DriverVersionMgr.instance.IsNeedToUpdate(loadViewFilePath))
        {
            isNeedToChangeLoadView = true;
        }

        //计算更新任务
        List<DriverVersionEntry> updateList = null;
        int updateByteSizeTotal = 0;
        DriverVersionMgr.instance.CollectNeedToUpdateFiles(out updateList, out updateByteSizeTotal);

        //开始更新
        float updatedByteSize = 0;
        // Files are fetched one at a time: each iteration blocks on its own flag before the next
        // download starts. If the list is empty, the loop does not run.
        for(int i=0; i<updateList.Count; i++)
        {
            // These locals are declared inside the loop body, so each iteration's closures capture
            // their own copies.
            DriverVersionEntry verEntry = updateList[i];
            int fileByteSize = verEntry.byteSize;

            bool isTheFileUpdated = false;
            SDKProxy.callback onUpdateOneRes = null;
            onUpdateOneRes = delegate()
            {
                StartCoroutine(DriverUpdater.instance.UpdateFile(verEntry.filePath,
                    delegate (WWW www)
                    {
                        isTheFileUpdated = true;
                        float bytesTmp = www.bytes.Length;
                        // A size mismatch only logs a warning, and the size from the version entry
                        // is still the one counted.
                        if(fileByteSize != bytesTmp)
                        {
                            SimpleLogger.instance.Warning("下载的文件与版本信息中的文件大小不一致：filePath：{0}，下载大小：{1}，版本信息中的大小：{2}",
                                verEntry.filePath, bytesTmp, fileByteSize);
                        }
                        updatedByteSize += fileByteSize;

                        // Example: total 1000 bytes, and a 250-byte file finishes first. 40 + 32 *
                        // (250 / 1000) = 48. Because updatedByteSize is a float, the division is
                        // not integer division.
                        float progress = baseProg + updateProg * (updatedByteSize / updateByteSizeTotal);
                        DriverLoadView.instance.UpdateProgress(progress);
                    },
                    delegate (string realUrl, string errorMsg)
                    {
                    string ip = NetUtils.GetIPAddrStr(realUrl);

                    string errorInfo = "更新driver资源失败，真实请求url："+realUrl+
                        "，错误信息："+errorMsg+
                        "，ip："+ip;
                        ApmSimpleLogger.Error(1003, errorInfo);

                        SimpleLogger.instance.Error(errorInfo);
                        SDKProxy.instance.showConfirm("提示"
                            , "更新游戏资源失败，请检查网络并重试(1003)"
                            , "重试"
                            , "退出"
                            , onUpdateOneRes
                            , SDKProxy.instance.exit);
                    },
                    delegate (float progress)
                    {
                        // Example: 250 bytes done, a 500-byte file at 0.5 gives 500 / 1000.
                        // Progress is 40 + 32 * 0.5 = 56.
                        float curFileByteSize = updatedByteSize + fileByteSize * progress;
                        float curProg = baseProg + updateProg * (curFileByteSize / updateByteSizeTotal);
                        DriverLoadView.instance.UpdateProgress(curProg);
                    }));
            };

            // 先下载一次
            onUpdateOneRes();

            // 等待对应的文件下载
            while (!isTheFileUpdated)
            {
                yield return null;
            }
        }

        // If the loading view prefab itself was updated, it is re-instantiated and set back to its
        // current progress value.
        if(isNeedToChangeLoadView)
        {
            SimpleLoader.OnLoaded onLoadViewLoaded = delegate(Object obj, WWW www)
            {
                GameObject go = (GameObject)Object.Instantiate(obj);
                DriverLoadView.instance.Init(go);
                DriverLoadView.instance.SetParent(driverUIParent);
                DriverLoadView.instance.UpdateProgress(DriverLoadView.instance.progress);
            };

            SimpleLoader.OnLoadFailed onLoadViewLoadFailed = delegate(string msg)
            {
                SimpleLogger.instance.Error("LoadView加载失败，url：{0}", loadViewFilePath);
            };

            yield return StartCoroutine(SimpleLoader.instance.Load(loadViewFilePath, onLoadViewLoaded, onLoadViewLoadFailed));
        }
    }

    #region verify important files
    IEnumerator VerifyCritFiles()
    {
        //game_version文件的验证
        SimpleLogger.instance.Info("检查关键资源的版本是否为服务器版本");
        // The game version file is checked first and the DLL second, each through the same
        // check-then-force-update routine.
        yield return StartCoroutine(VerifyFileVersion(DriverCommPaths.GameVersionFilePath));

        //dll文件的验证
        yield return StartCoroutine(VerifyFileVersion(DriverCommPaths.DllFilePath));
    }
    #endregion

    IEnumerator LoadDll()
    {
        SimpleLogger.instance.Info("加载dll");

        string dllFilePath = DriverCommPaths.DllFilePath;
        bool isDllLoaded = false;
        SDKProxy.callback onLoadDll = null;
        onLoadDll = delegate ()
        {
            StartCoroutine(SimpleLoader.instance.Load(dllFilePath,
                 delegate (Object obj, WWW www){
                    TextAsset dllAsset = obj as TextAsset;

                    // A two-byte marker at the start means the DLL is encrypted. The marker is
                    // stripped, the rest is decrypted with DESCrypto using GetResNumber, and the
                    // result is loaded. Files without the marker are loaded as raw bytes.
                    if (dllAsset.bytes[0] == 88 && dllAsset.bytes[1] == 88)
                    {
                        List<byte> bytes = new List<byte>(dllAsset.bytes);
                        bytes.RemoveRange(0, 2);

                        byte[] decBytes = DESCrypto.Decrypt(bytes.ToArray(), DESCrypto.GetResNumber());
                        Global.assembly = Assembly.Load(decBytes);

                        bytes.Clear();
                    }
                    else
                    {
                        Global.assembly = Assembly.Load(dllAsset.bytes);
                    }

                    // The flag is set only after Global.assembly is assigned, so GameStart can
                    // rely on it.
                    isDllLoaded = true;
                 },
                 delegate (string msg)
                 {
                    string errorInfo = "DLL文件加载失败，filePath："+dllFilePath+"，msg："+msg;
                     ApmSimpleLogger.Error(1005, errorInfo);
                    SimpleLogger.instance.Error(errorInfo);
                    SDKProxy.instance.showConfirm("提示"
                        , "DLL文件加载失败，请重试(1005)"
                        , "重试"
                        , "退出"
                        , onLoadDll
                        , SDKProxy.instance.exit);
                 }));
        };

        onLoadDll();
        while(!isDllLoaded)
        {
            yield return null;
        }

        yield return true;
    }

    IEnumerator GameStart()
    {
        SimpleLogger.instance.Info("开始启动游戏");

        // Only after the scene has loaded is UMain, taken from the loaded assembly, added to the
        // main camera. The driver object is then destroyed, but the persistent UI camera and
        // parent are not destroyed here.
        AsyncOperation ao = Application.LoadLevelAsync("UGameStart");
        yield return ao;
        var mainCamGO = Camera.main.gameObject;
        mainCamGO.AddComponent(Global.assembly.GetType("UMain"));
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Hashes the loaded bytes with GenVersion and compares the result with the server's version. A
    /// mismatch, or a failed load that leaves the flag false, forces a re-download with retry/exit
    /// handling.
    /// </summary>
    IEnumerator VerifyFileVersion(string filePath)
    {
        //game_version文件的验证
        bool isFileVersionValid = false;
        yield return StartCoroutine(SimpleLoader.instance.Load(
            filePath,
            delegate(Object obj, WWW www)
            {
                object curVer = DriverVersionEntry.GenVersion(www.bytes);
                isFileVersionValid = DriverVersionMgr.instance.IsTheSameVersionWithServer(filePath, curVer);
                if(isFileVersionValid)
                {
                    SimpleLogger.instance.Info("检查了一次版本，确认了本地文件跟服务器上的版本是一致的，filePath：{0}", filePath);
                }
                else
                {
                    string errorInfo = "检查了一次版本，本地文件跟服务器上的版本不一致（本地版本："+curVer+
                        "，服务器版本："+DriverVersionMgr.instance.GetServerVersion(filePath)+
                        "），filePath："+filePath;
                    ApmSimpleLogger.Error(1004, errorInfo);

                    SimpleLogger.instance.Error(errorInfo);
                }
            },
            delegate(string msg)
            {
                SimpleLogger.instance.Error("文件加载失败，url：{0}", filePath);
            }));
        
        if(!isFileVersionValid)
        {
            SimpleLogger.instance.Error("本地文件跟服务器上的版本不一致，强制更新，url：{0}", filePath);
            bool isUpdated = false;
            SDKProxy.callback onUpdateFile = null;
            onUpdateFile = delegate()
            {
                StartCoroutine(DriverUpdater.instance.UpdateFile(filePath, 
                    delegate (WWW www)
                    {
                        // After the forced update, the file is not checked again.
                        isUpdated = true;
                    },
                    delegate (string realUrl, string errorMsg)
                    {
                    string ip = NetUtils.GetIPAddrStr(realUrl);
 
                    string errorInfo = "游戏资源更新失败，真实请求url："+realUrl+
                        "，错误信息："+errorMsg+
                        "，ip："+ip;
                        ApmSimpleLogger.Error(1003, errorInfo);

                        SimpleLogger.instance.Error(errorInfo);
                        SDKProxy.instance.showConfirm("提示"
                            , "游戏资源更新失败，请检查网络并重试(1003)"
                            , "重试"
                            , "退出"
                            , onUpdateFile
                            , SDKProxy.instance.exit);
                    }));
            };

            // 先下载一次
            onUpdateFile();

            // 等待对应的文件下载
            while (!isUpdated)
            {
                yield return null;
            }
        }

        yield return true;
    }

    #region Callback
    public void callback_showConfirm(string data)
    {
        // Passes the SDK's confirm-dialog answer on to SDKProxy.
        SDKProxy.instance.callback_showConfirm(data);
    }

    public void callback_checkAppVersion(string result)
    {
        // int.Parse throws on text that is not a number. Unrecognised codes fall into default and
        // start HandleDrive.
        int code = int.Parse(result);
        CheckAppVersionResult status = (CheckAppVersionResult)code;
        SimpleLogger.instance.Warning("callback_checkAppVersion(), result: {0}, status: {1}", result, status);
        switch (status)
        {
            case CheckAppVersionResult.NoSDCard:
                ApmSimpleLogger.Error(1101, "检测不到SD卡，请确认SD卡是否存在。");
                // The retry re-runs checkAppVersion, which answers through this same method again.
                SDKProxy.instance.showConfirm("提示"
                    , "检测不到SD卡，请确认SD卡是否存在。(1101)"
                    , "重试"
                    , "退出"
                    , SDKProxy.instance.checkAppVersion
                    , SDKProxy.instance.exit);
                break;
            case CheckAppVersionResult.OnCancelForceUpdate:
                //退出游戏
                SDKProxy.instance.exit();
                break;
            case CheckAppVersionResult.OnCheckVersionFailure:
                ApmSimpleLogger.Error(1102, "检测安装包版本失败，请稍后重试。");
                SDKProxy.instance.showConfirm("提示"
                    , "检测安装包版本失败，请稍后重试。(1102)"
                    , "重试"
                    , "退出"
                    , SDKProxy.instance.checkAppVersion
                    , SDKProxy.instance.exit);
                break;
            // The SDK is downloading the package, so nothing is started here.
            case CheckAppVersionResult.OnForceUpdateLoading:
                SimpleLogger.instance.Info("正在下载游戏安装包");
                break;
            case CheckAppVersionResult.OnNetError:
                ApmSimpleLogger.Error(1103, "网络异常，请稍后重试。");
                SDKProxy.instance.showConfirm("提示"
                    , "网络异常，请稍后重试。(1103)"
                    , "重试"
                    , "退出"
                    , SDKProxy.instance.checkAppVersion
                    , SDKProxy.instance.exit);
                break;
            case CheckAppVersionResult.OnException:
                ApmSimpleLogger.Error(1104, "安装包更新异常，请稍后重试。");
                SDKProxy.instance.showConfirm("提示"
                    , "安装包更新异常，请稍后重试。(1104)"
                    , "重试"
                    , "退出"
                    , SDKProxy.instance.checkAppVersion
                    , SDKProxy.instance.exit);
                break;
            case CheckAppVersionResult.OnInReview:
                UnityEngine.Debug.LogError("当前版本正在审核中不要更新Lua代码");
                // 跳过更新，直接执行原来的逻辑
                InReview = true;
                // Driving continues, but with InReview set, so HandleDrive skips every update
                // step.
                StartCoroutine(HandleDrive());
                break;
            case CheckAppVersionResult.Good:
            case CheckAppVersionResult.OnCanelNormalUpdate:
            default:
                //不管是最新版本，还是用户取消更新，都直接启动。
                StartCoroutine(HandleDrive());
                break;
        }
    }
    #endregion
}
