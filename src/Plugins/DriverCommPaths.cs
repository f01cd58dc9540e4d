/*
 * Fixed relative paths and file names shared by Driver and Game, plus a static UrlList. All
 * members are static, so no instance is needed.
 */
using Plugins.XG.Utils;

namespace Plugins
{
    // Driver和Game共享的一些设置 

    /// <summary>
    /// Driver与Game共享的配置路径等信息
    /// </summary>
    public class DriverCommPaths
    {
        public static readonly string UrlListFilePath_ForAndroid = "UrlList_Android.txt";
        public static readonly string UrlListFilePath_ForIOS = "UrlList_IOS.txt";
        public static readonly string UrlListFilePath_ForOther = "UrlList.txt";
        /// <summary>
        /// Always the Android file name, whatever the platform; the iOS and other names above are
        /// not selected here.
        /// </summary>
        public static readonly string UrlListFilePath = UrlListFilePath_ForAndroid; //UrlList配置文件
        /// <summary>
        /// A separate instance from Global.urlList; nothing here links the two.
        /// </summary>
        public static UrlList urlList = new UrlList();

        public static readonly string DriverConfFilePath = "driver_conf";   //Driver向Game传递的信息配置文件路径
        public static readonly string DriverLoadViewPath = "XG/Driver/UDriverLoadView.assetbundle";   //Driver加载界面gameObject路径
        public static readonly string GameVersionFilePath = "GameVersion.assetbundle";  //在线客户端资源版本文件路径
        public static readonly string GameVersionFilePath_local = "GameVersion_local.txt";
        public static readonly string DllFilePath = "XG/Code/Assembly-CSharp.assetbundle";
    }
}
