/*
 * Holds one line of a version list (path, content hash, byte size, svnVersion). It converts
 * entries to and from the comma-separated form "path,hash,size,svnVersion" that the version files
 * store. It also hashes downloaded bytes and compares hashes case-insensitively.
 */
using System;
using Plugins.Utils;


namespace Plugins.UpdateSys
{
    ///<summary>
    /// 使用Lua脚本进行热更新的文件，会需要校验版本。
    /// 该类的对象对应 DriverVersion 文件的版本信息 的一行
    ///</summary>
    public class DriverVersionEntry
    {

        private string _filePath;
        /// <summary>
        /// Parsed entries hold the hash as a string, while downloaded content is hashed to whatever
        /// MD5Hash.Get returns, so comparisons go through ToString.
        /// </summary>
        private object _version;
        // 字节数大小
        private int _byteSize;
        private int _svnVersion;

        public DriverVersionEntry(string filePath, object version, int byteSize, int svnVersion)
        {
            _filePath = filePath;
            _version = version;
            _byteSize = byteSize;
            _svnVersion = svnVersion;
        }

        public string filePath
        {
            get { return _filePath; }
        }

        public object version
        {
            get { return _version; }
            set { _version = value; }
        }

        public int byteSize
        {
            get { return _byteSize; }
        }

        public int svnVersion
        {
            get { return _svnVersion; }
        }

        public static object GenVersion(byte[] content)
        {
            return MD5Hash.Get(content);
        }

        public static bool IsTheSameVersion(object ver1, object ver2)
        {
            // Null on either side counts as different, so a file with no local entry always needs
            // updating; "AbC" and "abc" match.
            return (ver1 != null) && (ver2 != null) && ver1.ToString().ToLower() == ver2.ToString().ToLower();
        }

        public static string DriverVersionEntryToStr(DriverVersionEntry dvf)
        {
            return string.Format("{0},{1},{2},{3}",
                    dvf.filePath, dvf.version, dvf.byteSize, dvf.svnVersion);
        }

        public static DriverVersionEntry StrToDriverVersionEntry(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            const char splitChar = ',';

            if (str.IndexOf(splitChar)<0)
            {
                SimpleLogger.instance.Error("非法的版本信息字符串（没有【{1}】分隔符）：{0}", str, splitChar);
                return null;
            }

            var splits = str.Split(splitChar);
            // Exactly four fields are required, so a path containing a comma yields null and the
            // loader skips that line.
            if (splits.Length != 4)
            {
                SimpleLogger.instance.Error("非法的版本信息字符串（属性数不足{1}）：{0}", str, 4);
                return null;
            }

            var filePath = splits[0];
            var fileVer = splits[1];

            int byteSize;
            try
            {
                byteSize = int.Parse(splits[2]);
            }
            catch (Exception)
            {
                SimpleLogger.instance.Error("非法的版本信息字符串（文件大小格式出错{0})", str);
                return null;
            }

            // The last field of a CRLF line ends in a space, because the loader turns '\r' into '
            // '; int.Parse accepts surrounding whitespace, so it still parses.
            int svnVersion;
            try
            {
                svnVersion = int.Parse(splits[3]);
            }
            catch (Exception)
            {
                SimpleLogger.instance.Error("非法的版本信息字符串（svn版本号格式出错{0})", str);
                return null;
            }

            return new DriverVersionEntry(filePath, fileVer, byteSize, svnVersion);
        }

        public DriverVersionEntry Clone()
        {
            // Copies field values; the manager later replaces version on the copy, which leaves
            // the server entry unchanged.
            return new DriverVersionEntry(_filePath, _version, _byteSize, _svnVersion);
        }
    }
}
