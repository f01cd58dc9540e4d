/*
 * Process-wide static settings that any code can read or overwrite: the account and SDK platform
 * identifiers, login results returned by the SDK, frame-rate targets, a 1920x1080 design
 * resolution and a shared UrlList. Nothing here loads or checks these values; they keep their
 * initial values until other code assigns them.
 */
using System;
using System.Reflection;

using UnityEngine;

/// <summary>
/// 用于进行全局设置的修改
/// </summary>
public class Global
{
    public static readonly string ABFilePostfix = ".assetbundle";

    public static string account = string.Empty;
    public static String uname = String.Empty;     
    public static String ext = String.Empty;          
    public static String sdkPlatform = string.Empty;            //ExSDKPlatform.PLATFORM_NAME
    public static String sdkPlatformId = "999999";      
    public static String rawFNPTag = string.Empty;              //ExSDKPlatform.platformName
    public static String rawFNPid = "999999";
    public static String sdkChannel = "0";        //渠道ID，FNP标记
    public static String loginMsg = string.Empty;        //调用登录后SDK返回的参数
    public static int loginTimeStamp = -1;       //调用登录后SDK返回的参数
    public static String loginTokens = string.Empty;     //调用登录后SDK返回的参数
    public static Assembly assembly = null;         //客户端的Assembly
    public static int defaultFrame = 30;
    public static int lowFrame = 10;
    public static bool ignorePersistentAssetFiles = false;

    public static readonly int GameResolutionWidth = 1920;
    public static readonly int GameResolutionHeight = 1080;
    /// <summary>
    /// Recomputed on every read: true when the screen is narrower than 16:9 (1920/1080 ≈ 1.778).
    /// For example, 1440x1080 gives 1.333 &lt; 1.778, which is true, while 2340x1080 gives 2.17,
    /// which is false.
    /// </summary>
    public static bool isFitWidth
    {
        get
        {
            return (float)Screen.width / Screen.height < (float)GameResolutionWidth / GameResolutionHeight;
        }
    }

    public static bool isFitHeight = true;

    public static UrlList urlList = new UrlList();  //服务器列表信息

    public static bool isCheckUpdate = true;    //该标识会从Driver传递过来

    /// <summary>
    /// The getter returns a constant false and there is no setter.
    /// </summary>
    public static bool MIX_FLAG     //本地混服标识
    {
        get { return false; }
    }

    public static bool isVersionNameUpdated = false;        //这个是判断当前客户端是否已经更新到正确的版本号为记录的，用于避免SDK渠道登陆多次后影响config文件读取。
    public static bool showLoginView;
}
