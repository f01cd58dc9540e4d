/*
 * Builds WWW urls for resource files, preferring a copy under FileUtils.resRoot over the
 * StreamingAssets one.
 */
using UnityEngine;

namespace Plugins.Utils
{
    /// <summary>
    /// WWW使用的文件路径
    /// </summary>
    public static class PathUtils
    {
        /// <summary>
        /// 资源文件的WWW路径：持久化路径中有该文件（且不忽略持久化资源）时用它，否则用StreamingAssets中的
        /// </summary>
        public static string ToABResFilePathForWWW(string relPath)
        {
            // relPath follows a slash: "ui/a.ab" gives resRoot/ui/a.ab.
            string persistentPath = string.Format("{0}/{1}", FileUtils.resRoot, relPath);
            if (!Global.ignorePersistentAssetFiles && FileUtils.IsFileExists(persistentPath))
            {
                return "file://" + persistentPath;
            }
            return TranFilePathForWWW_AtStreamingAssetsPath(string.Format("{0}/{1}", Application.streamingAssetsPath, relPath));
        }

        /// <summary>
        /// StreamingAssets中的路径转为WWW的url（Android的jar路径本身就是url）
        /// </summary>
        public static string TranFilePathForWWW_AtStreamingAssetsPath(string path)
        {
            if (path.Contains("://"))
            {
                return path;
            }
            return "file://" + path;
        }
    }
}
