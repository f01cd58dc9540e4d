/*
 * Holds one shared set of developer overrides read from a JSON file named dev in the persistent
 * data folder. ReadDevConfigFile fills the log level and the four address fields, so it must run
 * before other code reads them; until then they keep their defaults. Keys missing from the file
 * leave their field unchanged.
 */
using System;
using System.Collections;

using Plugins.Utils;

using LitJson;

/// <summary>
/// 多媒体平台用来修改运行资源/资讯 dev 文件内容配置管理。
/// 1.在修改的调试平台（游戏资源的IOS/Android平台，资讯的UGUI平台），在脚本 Awake() 方法第一行调用开始读取dev文件设置 DriverDevConfigMgr.instance.ReadDevConfigFile();
/// </summary>
public class DriverDevConfigMgr {


    private DriverDevConfigMgr() { }

    public static readonly DriverDevConfigMgr _instance = new DriverDevConfigMgr(); 
    public static DriverDevConfigMgr instance { get { return _instance; } }

    /// <summary>
    /// -1 marks that no log level was set; hasLogLevel is true only for 0 or above.
    /// </summary>
    public int logLevel = -1;
    public string updateRoot = string.Empty;           // 会覆盖配置表里的资源地址
    public string configFileUrl = string.Empty;        // 会覆盖配置表里的下载配置表地址
    public string updateUrl = string.Empty;            // 会覆盖配置表里的下载差异文件地址
    public string updatePacakgeUrl = string.Empty;     // 会覆盖配置表里的下载主包地址

    public bool hasLogLevel
    {
        get { return logLevel >= 0; }
    }

    /// <summary>
    /// 读dev文件设置。
    /// </summary>
    public void ReadDevConfigFile() {
        string devFile = UnityEngine.Application.persistentDataPath + "/dev";
        if (FileUtils.IsFileExists(devFile)) {
            string content = FileUtils.ReadTxtFromFile(devFile);
            // An empty file is logged and skipped, so every field keeps its default.
            if (string.Empty != content) {
                SimpleLogger.instance.Warning("Find the dev conf file: {0}", devFile);
                JsonData jsonObj = JsonMapper.ToObject(content);
                // Each key is checked before it is read, so a file with only some keys changes
                // only those fields; for example {"loglevel":2} sets logLevel to 2 and leaves
                // every address empty.
                if (((IDictionary)jsonObj).Contains("loglevel")) {
                    this.logLevel = (int)jsonObj["loglevel"];
                }
                if (((IDictionary)jsonObj).Contains("updateroot")) {
                    this.updateRoot = jsonObj["updateroot"].ToString();
                }

                if (((IDictionary)jsonObj).Contains("configurl")) {
                    this.configFileUrl = jsonObj["configurl"].ToString();
                }

                if (((IDictionary)jsonObj).Contains("updateurl")) {
                    this.updateUrl = jsonObj["updateurl"].ToString();
                }
                if (((IDictionary)jsonObj).Contains("updatepkgurl")) {
                    this.updatePacakgeUrl = jsonObj["updatepkgurl"].ToString();
                }
            } else {
                SimpleLogger.instance.Warning("Find the dev conf file: {0}, but the content is empty.", devFile);
            }
        }
        // Logged whether or not a file was found, so the values in effect always appear in the
        // log.
        SimpleLogger.instance.Warning("====== DevConf: loglevel: {0}, updateRoot: {1}, configFileUrl: {2}, updateUrl: {3}, updatePacakgeUrl: {4}.",
            this.logLevel, this.updateRoot, this.configFileUrl, this.updateUrl, this.updatePacakgeUrl);
    }

}
