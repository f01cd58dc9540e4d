/*
 * Downloads one versioned script file with retries. Each attempt builds a URL carrying the server
 * hash and hashes the received bytes. Only when the hash matches the server list is the file
 * written under resRoot and DriverVersionMgr asked to record the new local version. The download
 * callbacks set shared locals (a success flag, plus the last failing URL and message) that the
 * loop reads after each attempt. The failure callback fires once, after every attempt has failed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Plugins.Utils;

namespace Plugins.UpdateSys
{
    public class DriverUpdater
    {
        /// <summary>
        /// Number of retries after the first attempt, so the loop can run retryCount + 1 times: 4
        /// with the default of 3.
        /// </summary>
        public int retryCount = 3;

        private DriverUpdater()
        {

        }

        static readonly DriverUpdater _instance = new DriverUpdater();
        public static DriverUpdater instance
        {
            get
            {
                return _instance;
            }
        }

        public IEnumerator UpdateFile(string filePath, Action<WWW> onDownloaded = null, Action<string, string> onDownloadFailed = null, Action<float> onDownloadProgress = null)
        {
            // 已尝试的次数（重复尝试不会超出该值）
            var triedCount = 0;

            var isFinished = false;

            // 最后一次下载失败的时候的参数
            var faileCBParam_realUrl = string.Empty;
            var faileCBParam_errorMsg = string.Empty;

            // triedCount counts used attempts, going 0, 1, 2, 3 with the default before the loop
            // ends. With updateUrl U, filePath a/b.lua and server hash h, the URL is
            // U/a/b.lua?v=h. A null server version, as when checking is off, gives an empty v.
            while (triedCount <= retryCount)
            {
                // 在url后面添加特殊格式的版本信息
                var url = string.Format("{0}/{1}", Global.urlList.updateUrl, filePath) + string.Format("?v={0}", DriverVersionMgr.instance.GetServerVersion(filePath));

                // 开始一次下载
                yield return CoroutineMgr.instance.StartCorountine(Downloader.instance.DownloadFile(url, false, (www) =>
                {
                    // 成功下载，而且判定下载的文件被修改
                    var fileVersion = DriverVersionEntry.GenVersion(www.bytes);
                    // When isCheckVersion is off this always passes, so any download is saved and
                    // MarkUpdated returns without recording anything.
                    if (DriverVersionMgr.instance.IsTheSameVersionWithServer(filePath, fileVersion))
                    {
                        // 将下载的文件保存到本地磁盘
                        if (FileUtils.CreateBinFile(string.Format("{0}/{1}", FileUtils.resRoot, filePath), www.bytes))
                        {
                            // 保存本地版本记录
                            DriverVersionMgr.instance.MarkUpdated(filePath);
                        
                            if (onDownloaded != null)
                            {
                                // 回调写文件完成
                                onDownloaded(www);
                            }

                            // Set only after the file is written and the local version recorded; a
                            // hash mismatch or a failed write leaves it false, so that attempt
                            // counts as used.
                            isFinished = true;
                        }
                        else
                        {
                            // 回调错误：写文件失败
                            var errorMsg = string.Format("【第{0}次尝试】更新文件(已下载、已校验版本)写入到本地失败，url：{1}", (triedCount+1), www.url);
                            SimpleLogger.instance.Error(errorMsg);

                            // Only the last failure is kept; each failed attempt overwrites the
                            // URL and message from the one before.
                            faileCBParam_realUrl = www.url;
                            faileCBParam_errorMsg = errorMsg;

                            // 发起重试
                        }
                    }
                    else
                    {
                        // 回调错误：版本不一致
                        var serverFileVersion = DriverVersionMgr.instance.GetServerVersion(filePath);
                        var errorMsg = string.Format("【第{0}次尝试】下载的文件与服务器版本不一致，url：{1}，下载文件MD5：{2}，服务器MD5：{3}", (triedCount+1), www.url, fileVersion, serverFileVersion);
                        SimpleLogger.instance.Error(errorMsg);

                        faileCBParam_realUrl = www.url;
                        faileCBParam_errorMsg = errorMsg;

                        // 发起重试
                    }
                }, (realUrl, errorMsg) => {
                    // 回调错误：文件下载失败
                    SimpleLogger.instance.Error("【第{0}次尝试】下载文件失败，url：{1}，错误信息：{2}", (triedCount+1), realUrl, errorMsg);

                    faileCBParam_realUrl = realUrl;
                    faileCBParam_errorMsg = errorMsg;

                    // 发起重试
                }, (progressVal) =>
                {
                    if (onDownloadProgress != null)
                    {
                        onDownloadProgress(progressVal);
                    }
                }));

                // isFinished is set only by the success callback, so any other outcome of this
                // attempt increments triedCount and the loop tries again.
                if (isFinished)
                {
                    break;
                }
                else
                {
                    triedCount++;
                }
            }

            // Runs at most once, with the values from the last failed attempt, and only when no
            // attempt succeeded; a caller that passes no callback gets no failure signal.
            if (!isFinished && onDownloadFailed != null)
            {
                onDownloadFailed(faileCBParam_realUrl, faileCBParam_errorMsg);
            }
            
            yield return true;
        }


    }
}
