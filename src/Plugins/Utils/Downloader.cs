/*
 * Downloads a URL through Unity's WWW as a coroutine, polling once per frame, reporting progress,
 * and retrying failed or stalled attempts. A singleton instance holds the default timeout, and the
 * short DownloadFile overload fills in that timeout and the default retry count. Each attempt can
 * add a random query suffix, and it ends on completion, on error, or on a timeout while progress
 * is still zero. On success it hands the WWW to the success callback and disposes it. On failure
 * it disposes the WWW and reports the failure only after the last attempt.
 */
using System;
using System.Collections;
using UnityEngine;
using Plugins.Utils;

namespace Plugins.Utils
{
    /// <summary>
    /// 资源文件下载类
    /// </summary>
    public class Downloader
    {
        /// <summary>
        /// 下载超时时间，单位：秒。当WWW.progress为0，并且下载的总时间超过该值，判断下载超时
        /// </summary>
        public float timeOutLimit = 3f;

        private Downloader() {}
        private static readonly Downloader _instance = new Downloader();
        public static Downloader instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// This is the default retry count, so 3 retries means up to 4 attempts.
        /// </summary>
        private static int MAX_RETRYTIME = 3;//最大重试次数

        /// <summary>
        ///  下载文件
        /// </summary>
        /// <param name="url">文件下载路径</param>
        /// <param name="isAppendRandomVer">是否拼接随机版本号</param>
        /// <param name="onDownloaded">下载成功的回调</param>
        /// <param name="onDownloadFailed">下载失败的回调</param>
        /// <param name="onDownloadProgress">下载进度的回调，progress取值范围为(0, 1)</param>
        public IEnumerator DownloadFile(string url, bool isAppendRandomVer, Action<WWW> onDownloaded, Action<string, string> onDownloadFailed, Action<float> onDownloadProgress = null)
        {
            return DownloadFile(url, isAppendRandomVer, onDownloaded, onDownloadFailed, onDownloadProgress, timeOutLimit, MAX_RETRYTIME);
        }

        /// <summary>
        ///  下载文件
        /// </summary>
        /// <param name="url">文件下载路径</param>
        /// <param name="isAppendRandomVer">是否拼接随机版本号</param>
        /// <param name="onDownloaded">下载成功的回调</param>
        /// <param name="onDownloadFailed">下载失败的回调</param>
        /// <param name="onDownloadProgress">下载进度的回调，progress取值范围为(0, 1)</param>
        /// <param name="timeOut">下载超时时间，单位：秒。当WWW.progress为0，并且下载的总时间超过该值，判断下载超时</param>
        /// <param name="retryTimes">下载失败的重试次数，为0表示不重试</param>
        public IEnumerator DownloadFile(string url, bool isAppendRandomVer, Action<WWW> onDownloaded, Action<string, string> onDownloadFailed, Action<float> onDownloadProgress, float timeOut, int retryTimes)
        {
            // Runs retryTimes + 1 attempts: 0 gives a single attempt and 3 gives four.
            for (int retryTime = 0; retryTime <= retryTimes; retryTime++)
            {
                //把url中的空格替换成%20
                string realUrl = Uri.EscapeUriString(url);

                //拼接随机版本号，强制从CDN网络上下载文件，而不是从本地硬盘里读取。 -- www自动缓存上一次版本下载的文件到本地，下同频繁访问服务器会被运营商屏蔽。
                if (isAppendRandomVer)
                    realUrl += string.Format("?v={0:F0}{1:F0}", GenTotalMillseconds(), UnityEngine.Random.Range(100000f, 999999f));

                SimpleLogger.instance.Info(@"第{0}次下载: 开始下载文件，实际请求的完整url：{1}", retryTime + 1, realUrl);
                var www = new WWW(realUrl);
                var isDownloadSuc = false;
                // realtimeSinceStartup ignores Time.timeScale, so the timeout keeps counting while
                // the game is paused.
                var downloadStartTime = Time.realtimeSinceStartup;//记录下载开始时间

                while (true)
                {
                    if (www.isDone)
                    {
                        if (onDownloadProgress != null)
                            onDownloadProgress(0.3f);//通知各调用层，加载完毕将占总进度的0.3

                        isDownloadSuc = string.IsNullOrEmpty(www.error);
                        break;
                    }
                    else
                    {
                        //通知各调用层，文件下载进度
                        if (onDownloadProgress != null)
                            onDownloadProgress(www.progress);
                    }

                    // An error seen before isDone ends the attempt; isDownloadSuc stays false, so
                    // it counts as a failure.
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        break;
                    }
                    else
                    {
                        //超时检测，放在最后
                        if (www.progress == 0 && Time.realtimeSinceStartup - downloadStartTime >= timeOut)
                        {
                            SimpleLogger.instance.Error(@"第{0}次下载: 下载文件超时，url：{1}", retryTime + 1, realUrl);
                            break;
                        }
                    }

                    yield return null;
                }

                if (isDownloadSuc)
                {
                    SimpleLogger.instance.Info(@"第{0}次下载: 下载文件成功，url：{1}", retryTime + 1, realUrl);
                    
                    // The callback runs before the bundle is unloaded and the WWW disposed, so it
                    // must take what it needs from www before it returns.
                    if (onDownloaded != null)
                        onDownloaded(www);
                    
                    // Unload(false) releases the bundle but leaves assets already loaded from it
                    // alive.
                    if (null != www.assetBundle)
                        www.assetBundle.Unload(false);
                    
                    www.Dispose();
                    
                    break;
                }
                else
                {
                    SimpleLogger.instance.Error(@"第{0}次下载: 下载文件失败，url：{1}，错误信息：{2}", retryTime + 1, realUrl, www.error);
                    // Earlier failures are only logged and retried; the callback fires once, after
                    // the final attempt.
                    if (retryTime >= retryTimes && onDownloadFailed != null)
                    {
                        onDownloadFailed(realUrl, www.error);
                    }
                    www.Dispose();
                }
            }
            // The coroutine ends by yielding true, both after a success and after the last
            // failure.
            yield return true;
        }

        private static DateTime _startDT = new DateTime(1970, 1, 1);
        private static double GenTotalMillseconds()
        {
            TimeSpan ts = DateTime.Now.Subtract(_startDT);
            return ts.TotalMilliseconds;
        }

    }
}
