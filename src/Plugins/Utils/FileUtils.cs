/*
 * Thin wrappers over System.IO, plus the persistent data path and its res folder. The writing
 * helpers create a missing parent folder first. CreateBinFile and ClearDir catch any exception,
 * log it through SimpleLogger and return false, while the other methods let exceptions reach the
 * caller.
 */
using System;
using System.IO;
using UnityEngine;

namespace Plugins.Utils
{
    /// <summary>
    /// 持久化路径下的文件读写
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// 持久化路径
        /// </summary>
        public static string root
        {
            get { return Application.persistentDataPath; }
        }

        /// <summary>
        /// 持久化路径中存放游戏资源的目录
        /// </summary>
        public static string resRoot
        {
            get { return root + "/res"; }
        }

        public static bool IsFileExists(string path)
        {
            return File.Exists(path);
        }

        public static string ReadTxtFromFile(string path)
        {
            // Throws if the file or its folder is missing.
            return File.ReadAllText(path);
        }

        public static void CreateOrWriteTxtFile(string path, string content)
        {
            // WriteAllText does not create folders, so the parent is made first; an existing file
            // is overwritten.
            CreateDirForFile(path);
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// 写入二进制文件（自动创建目录），成功返回true
        /// </summary>
        public static bool CreateBinFile(string path, byte[] bytes)
        {
            try
            {
                CreateDirForFile(path);
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (Exception e)
            {
                // A failure in either step, making the folder or writing the file, ends here as
                // false.
                SimpleLogger.instance.Error("写入文件失败：{0}，{1}", path, e.Message);
                return false;
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void DeleteDir(string path, bool recursive)
        {
            if (Directory.Exists(path))
            {
                // With recursive false, a non-empty folder makes Directory.Delete throw.
                Directory.Delete(path, recursive);
            }
        }

        /// <summary>
        /// 清空目录中的文件和子目录，成功返回true
        /// </summary>
        public static bool ClearDir(string path)
        {
            try
            {
                // A missing folder is simply created; an existing one is removed with everything
                // in it and made anew.
                DeleteDir(path, true);
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                SimpleLogger.instance.Error("清空目录失败：{0}，{1}", path, e.Message);
                return false;
            }
        }

        private static void CreateDirForFile(string path)
        {
            string dir = Path.GetDirectoryName(path);
            // A bare file name has an empty directory part, so nothing is created.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
    }
}
