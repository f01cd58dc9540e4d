/*
 * Builds update download URLs from a static root and a config text. Init must run first to fill
 * the templates; otherwise they stay empty and LoadConfig sets both URLs to empty strings.
 * LoadConfig maps lines of the form "versionName dirName" and picks the directory for the SDK's
 * current version. If that version is missing, it falls back to the "others" entry, and then to
 * "public".
 */
using System.Collections.Generic;
using Plugins.Utils;

[System.Serializable]
public class UrlList
{

    /// <summary>
    /// Init reads this when it is called, so changing it afterwards does not affect templates
    /// already built.
    /// </summary>
    public static string updateRoot = "http://xgame-cdnres.example/0/android_cn/release";

    private static readonly string _OthersVersionName = "others";
    private static readonly string _DefaultVersionDirName = "public";

    public string configFileUrl = string.Empty;
	public string updateUrl = string.Empty;
	public string updatePacakgeUrl = string.Empty;
	public string serverListUrl = "http://203.0.113.82:15002/api";
    public string serverListPar = "phone_list";
	public string shareUrl = "http://203.0.113.82:12555/Invite.php";

    private string _updateUrlRaw = string.Empty;
    private string _updatePacakgeUrlRaw = string.Empty;

    /// <summary>
    /// Returns a fixed string, independent of any state.
    /// </summary>
    public static string GetVerPathName()
    {
        return "[undefver]";
    }

    public void Init()
    {
        configFileUrl = updateRoot + "/" + "config.txt";
        // {0} is replaced in LoadConfig by the chosen directory name.
        _updateUrlRaw = updateRoot + "/{0}/res";
        _updatePacakgeUrlRaw = updateRoot + "/{0}/updatePackage";
    }

    public void LoadConfig(string configContent)
    {
        string othersVersionDir = string.Empty;
        Dictionary<string, string> perVersionConfigInfos = new Dictionary<string, string>();
        // With null or empty content, the map stays empty and the default directory is used,
        // giving root + "/public/res".
        if (!string.IsNullOrEmpty(configContent))
        {
            // CR and LF are split separately, so CRLF endings produce empty entries, which are
            // skipped below.
            string[] lines = configContent.Split('\r', '\n');
            foreach (var line in lines)
            {
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                // An entry must have exactly two tokens; a double space or a trailing space yields
                // an empty third token, so the line is logged and ignored.
                string[] pair = line.Split(' ');
                if (pair.Length != 2)
                {
                    SimpleLogger.instance.Error("非法的UrlList配置条目：{0}", line);
                }
                else
                {
                    string pVersionName = pair[0];
                    string pVersionConfVal = pair[1];

                    // A repeated version name makes Add throw, which exits LoadConfig before the
                    // URLs are set.
                    perVersionConfigInfos.Add(pVersionName, pVersionConfVal);

                    if (_OthersVersionName == pVersionName)
                    {
                        othersVersionDir = pVersionConfVal; //保存Others的指向以用于没有找到该版本配置的情况
                    }
                }
            }
        }

        string currentVersionName = SDKProxy.instance.getVersionName();
        string dirNameToUse = null;
        // Example: with config "1.0 v1" and "others v0" and current version "2.0", the lookup
        // misses and "others" supplies "v0", so updateUrl is root + "/v0/res".
        if (!perVersionConfigInfos.TryGetValue(currentVersionName, out dirNameToUse))
        {
            if (!string.IsNullOrEmpty(othersVersionDir))
            {
                dirNameToUse = othersVersionDir;
                SimpleLogger.instance.Warning("config中没有【{0}】版本的记录，使用[others]指向：{1}", currentVersionName, othersVersionDir);
            }
            else
            {
                dirNameToUse = _DefaultVersionDirName;
                SimpleLogger.instance.Warning("config中没有【{0}】版本的记录，使用默认指向：{1}", currentVersionName, _DefaultVersionDirName);
            }
        }
        updateUrl = string.Format(_updateUrlRaw, dirNameToUse);
        updatePacakgeUrl = string.Format(_updatePacakgeUrlRaw, dirNameToUse);

        SimpleLogger.instance.Warning("UrlList配置完毕。updateUrl: {0}, updatePacakgeUrl: {1}", updateUrl, updatePacakgeUrl);
    }
}
