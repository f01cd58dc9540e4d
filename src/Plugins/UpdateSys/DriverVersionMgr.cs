/*
 * Keeps two path-keyed version lists read from text files under resRoot: the local list of what is
 * on disk and the server list of what should be there. A file needs updating when it is in the
 * server list and its local hash is missing or differs. CollectNeedToUpdateFiles gathers those
 * files and their total size. After a verified download, MarkUpdated copies the server hash into
 * the local list and rewrites the local file. Init must run before any other call while
 * isCheckVersion is true, because the dictionaries stay null until then; with isCheckVersion off,
 * every query reports nothing to do.
 */
using System;
using System.Collections.Generic;
using Plugins.Utils;

namespace Plugins.UpdateSys
{
    ///<summary>
    /// 版本管理，负责判断文件是否需要更新
    /// 对于驱动文件，版本判断有代价（计算文件的md5）
    ///</summary>
    public class DriverVersionMgr
    {
        /// <summary>
        /// Keyed by the path column of each line; the local list reflects files already saved, the
        /// server list the expected state.
        /// </summary>
        private Dictionary<string, DriverVersionEntry> _localDriverVerDict;
        private Dictionary<string, DriverVersionEntry> _serverDriverVerDict;

        // 是否启用版本管理
        public bool isCheckVersion = true;

        private DriverVersionMgr()
        {

        }

        public static readonly DriverVersionMgr _instance = new DriverVersionMgr();
        public static DriverVersionMgr instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Used only when writing the local list back to disk.
        /// </summary>
        private static System.Text.Encoding _versionFileEncoding = System.Text.Encoding.UTF8;
        public string localDriverVerFilePath
        {
            get
            {
                return "DriverVersion_local.txt";
            }
        }

        public string serverDriverVerFilePath
        {
            get
            {
                return "DriverVersion.txt";
            }
        }


        ///<summary>
        /// 通过读取本地指定的文件，初始化本地文件对象
        ///</summary>
        public void Init()
        {
            if (!isCheckVersion)
            {
                return;
            }

            // A missing or empty file yields an empty dictionary, so with no local list every
            // server file needs updating.
            _localDriverVerDict = LoadVersionsInfoFromFile(localDriverVerFilePath);

            _serverDriverVerDict = LoadVersionsInfoFromFile(serverDriverVerFilePath);
        }


        public bool IsNeedToUpdate(string filePath)
        {
            if (!isCheckVersion)
            {
                return false;
            }

            // 从服务器版本列表中，取得服务器文件的版本
            var fileServerVerObj = GetServerVersionEntry(filePath);
            // A file missing from the server list is never updated, even if it has a local entry.
            if (fileServerVerObj==null)
            {
                // 服务器上没有 版本信息，应当是程序未上传
                return false;
            }
            
            // 取得本地文件的版本
            var fileLocalVerObj = GetLocalVersionEntry(filePath);

            // A missing local entry comes back as null, which counts as a mismatch and triggers an
            // update.
            return !IsTheSameVersion(fileLocalVerObj, fileServerVerObj);
        }


        // 封装的获取文件版本（缓存版本等）
        public object GetServerVersion(string filePath)
        {
            if (!isCheckVersion)
            {
                return null;
            }

            // 从服务器版本列表中，取得服务器文件的版本
            var fileServerVerObj = GetServerVersionEntry(filePath);
            // Returns the stored hash or null; DriverUpdater puts it in the URL query and compares
            // downloads against it.
            return fileServerVerObj != null ? fileServerVerObj.version : null;
        }


        ///<summary>
        /// 判断参数的值是否与服务器记录的版本一致
        /// 不检验压缩文件的版本！
        ///</summary>
        public bool IsTheSameVersionWithServer(string filePath, object fileVersion)
        {
            if (!isCheckVersion)
            {
                return true;
            }

            // 从服务器版本列表中，取得服务器文件的版本
            var serverFileVer = GetServerVersion(filePath);
            return DriverVersionEntry.IsTheSameVersion(fileVersion, serverFileVer);
        }

        public void CollectNeedToUpdateFiles(out List<DriverVersionEntry> list, out int byteSizeTotal)
        {
            list = new List<DriverVersionEntry>();
            byteSizeTotal = 0;


            if (!isCheckVersion)
            {
                return;
            }

            // Example: the server lists a (100 bytes) and b (250 bytes), and the local list has a
            // with the same hash; only b is collected and byteSizeTotal is 250. The collected
            // entries are the server's own objects, not copies.
            foreach (var filePath in _serverDriverVerDict.Keys)
            {
                if (IsNeedToUpdate(filePath))
                {
                    var dvf = _serverDriverVerDict[filePath];
                    list.Add(dvf);
                    byteSizeTotal += dvf.byteSize;
                }
            }
        }


        ///<summary>
        /// 将相应文件的本地版本同步为更新后的版本（服务器版本）
        /// 本地保存版本文件，并持久化
        ///</summary>
        public void MarkUpdated(string filePath)
        {
            if (!isCheckVersion)
            {
                return;
            }

            var dvObj = GetServerVersionEntry(filePath);
            if (dvObj == null)
            {
                return;
            }

            // 更新本地记录
            if (_localDriverVerDict.ContainsKey(filePath))
            {
                // An existing local entry only takes the new hash; its byteSize and svnVersion
                // keep their old values.
                _localDriverVerDict[filePath].version = dvObj.version;
            }
            else
            {
                // Cloned so that later changes to the local entry never reach the server list.
                _localDriverVerDict.Add(filePath, dvObj.Clone());
            }
            
            // 将本地记录存储到持久化的文件中
            UpdateLocalVersionFile();
        }


        Dictionary<string, DriverVersionEntry> LoadVersionsInfoFromFile(string filePath)
        {
            var dict = new Dictionary<string, DriverVersionEntry>();

            var fileFullPath = string.Format("{0}/{1}", FileUtils.resRoot, filePath);
            if (FileUtils.IsFileExists(fileFullPath))
            {
                var content = FileUtils.ReadTxtFromFile(fileFullPath);

                if (!string.IsNullOrEmpty(content))
                {
                    // Turning '\r' into a space lets CRLF files split on '\n'. Blank and malformed
                    // lines are skipped, and a repeated path keeps its last line.
                    content = content.Replace('\r', ' ');
                    foreach (var entryStr in content.Split('\n'))
                    {
                        if (string.IsNullOrEmpty(entryStr))
                        {
                            continue;
                        }
                        
                        // 创建相应类型的版本信息对象
                        var entry = DriverVersionEntry.StrToDriverVersionEntry(entryStr);
                        if (entry == null)
                        {
                            continue;
                        }
                        dict[entry.filePath] = entry;
                    }
                }
            }
            return dict;
        }
    

        DriverVersionEntry GetLocalVersionEntry(string filePath)
        {
            // Logs a warning for every path it lacks, which IsNeedToUpdate triggers for each file
            // new to this device.
            if (!_localDriverVerDict.ContainsKey(filePath))
            {
                SimpleLogger.instance.Warning("DriverVersion(local)中不含此文件的版本：{0}", filePath);
                return null;
            }
            return _localDriverVerDict[filePath];
        }

        // 从服务器版本列表中，取得服务器文件的版本
        DriverVersionEntry GetServerVersionEntry(string filePath)
        {
            if (!_serverDriverVerDict.ContainsKey(filePath))
            {
                SimpleLogger.instance.Warning("DriverVersion(server)中不含此文件的版本：{0}", filePath);
                return null;
            }
            return _serverDriverVerDict[filePath];
        }

        bool IsTheSameVersion(DriverVersionEntry a, DriverVersionEntry b)
        {
            return (a != null) && (b != null) && DriverVersionEntry.IsTheSameVersion(a.version, b.version);
        }

        #region 将版本dict转为可保存的字符串
        string GenVersionsContentByDict(Dictionary<string, DriverVersionEntry> dict)
        {
            var list = new List<string>();
            foreach (var kv in dict)
            {
                var entryStr = DriverVersionEntry.DriverVersionEntryToStr(kv.Value);
                list.Add(entryStr);
            }
            // Lines are joined with "\n" in dictionary order with no trailing newline, the form
            // LoadVersionsInfoFromFile reads back.
            return string.Join("\n", list.ToArray());
        }
        #endregion

        void UpdateLocalVersionFile()
        {
            var content = GenVersionsContentByDict(_localDriverVerDict);
        
            var fileFullPath = string.Format("{0}/{1}", FileUtils.resRoot, this.localDriverVerFilePath);
            // Rewrites the whole local list each time a single file is marked, so the file on disk
            // matches the dictionary after every update.
            FileUtils.CreateBinFile(fileFullPath, _versionFileEncoding.GetBytes(content));
        }
    }

}
