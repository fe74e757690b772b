/*
 * File-system helpers around the persistent data path. They build paths, copy a file from a URL
 * into place within a coroutine, check and create directories, hash files to lowercase hex MD5 and
 * format byte counts for display. ResRecord relies on GetPersistentPath and GetFileMD5 to cache
 * file hashes.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


namespace PelbeRio
{
    public static class ResUtils
    {
        /// <summary>
        /// 获取持久化存储目录
        /// </summary>
        public static string GetPersistentPath(bool useWWW = false)
        {
            //Application.persistentDataPath的路径
            //Window:C:/用户/应用缓存
            //Android：/mnt/...../files

            if (useWWW)
            {
                return "file://" + Application.persistentDataPath;
            }

            return Application.persistentDataPath;
        }

        /// <summary>
        /// 获取应用安装目录
        /// </summary>
        public static string GetStreamingAssetsPath()
        {
            return Application.streamingAssetsPath;
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        public static IEnumerator CopyFile(string source, string target)
        {
            //宽平台目前都是url,有具体平台再区分
            using (WWW www = new WWW(source))
            {
                // CopyFile is an iterator, so nothing runs until it is started as a coroutine.
                // Yielding the WWW suspends it until the request finishes.
                yield return www;

                // An empty error means the request succeeded. On failure only a log line is
                // written, the target is left untouched, and the coroutine ends the same way as on
                // success.
                if (string.IsNullOrEmpty(www.error))
                {
                    // WriteAllBytes overwrites an existing target and throws if the target
                    // directory does not exist.
                    File.WriteAllBytes(target, www.bytes);
                    BLog.Log($"Copy file from path:{source} to path:{target}");
                }else
                {
                    BLog.Log($"Can't Find file with path: {source}");
                }
            }
        }

        /// <summary>
        /// 资源文件是否存在
        /// </summary>
        /// <returns>bool .</returns>
        /// <param name="fileName">File name.</param>
        public static bool CheckFileExist(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // fileName is taken as relative to the persistent data path.
            return File.Exists(Path.Combine(GetPersistentPath(), fileName));
        }

        /// <summary>
        /// 路径是否存在,create为真将创建
        /// </summary>
        /// <param name="create">是否在检测到不存在时创建此目录.</param>
        /// <param name="path">文件夹名字为相对persistent目录的路径.</param>
        public static bool CheckPathExist(string path, bool create = false)
        {

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // path is relative to the persistent data path; CheckFullPath below is the variant
            // that takes an absolute path.
            string fullPath = Path.Combine(GetPersistentPath(), path);
            if (Directory.Exists(fullPath))
            {
                return true;
            }

            if (create)
            {
                try
                {
                    // CreateDirectory also creates any missing parent directories.
                    Directory.CreateDirectory(fullPath);
                    BLog.Log("创建文件夹：" + fullPath);
                    return true;
                }
                catch (System.Exception e)
                {
                    // A failure to create is logged and falls through to return false.
                    BLog.Log("文件夹创建失败：" + path + " : " + e.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// 全路径是否存在,create为真将创建
        /// </summary>
        /// <param name="create">是否在检测到不存在时创建此目录.</param>
        /// <param name="fullPath">文件夹名字完整路径.</param>
        public static bool CheckFullPath(string fullPath, bool create = false)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return false;
            }

            // Same logic as CheckPathExist, except fullPath is used as given and is not combined
            // with the persistent path.
            if (Directory.Exists(fullPath))
            {
                return true;
            }

            if (create)
            {
                try
                {
                    Directory.CreateDirectory(fullPath);
                    BLog.Log("创建文件夹：" + fullPath);
                    return true;
                }
                catch (System.Exception e)
                {
                    BLog.Log("文件夹创建失败：" + fullPath + " : " + e.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// 计算文件的MD5校验码
        /// </summary>
        public static string GetFileMD5(string fileName)
        {
            try
            {
                // A missing file returns the same empty string as a failed read, so callers cannot
                // tell the two apart.
                if (!File.Exists(fileName))
                {
                    return string.Empty;
                }

                FileStream fileStream = new FileStream(fileName, FileMode.Open);
                byte[] hashBytes = new MD5CryptoServiceProvider().ComputeHash(fileStream);
                fileStream.Close();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // "x2" writes each byte as two lowercase hex digits, so the 16-byte MD5
                    // becomes a 32-character string.
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (System.Exception e)
            {
                BLog.Log("GetMD5HashFromFile() fail,error:" + e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// 检查文件是否和给出的md5相同
        /// </summary>
        /// <returns></returns>
        /// <param name="fileName"></param>
        /// <param name="md5"></param>
        public static bool CheckFileEqualMD5(string fileName, string md5)
        {
            // Equals is case-sensitive, so an uppercase hex md5 never matches. A missing or
            // unreadable file gives an empty hash, which fails against any non-empty md5.
            return GetFileMD5(fileName).Equals(md5);
        }

        public static string GetFileSize(long size)
        {
            // Each unit step is a power of 1024. 500 gives "500B", 1536 gives 1536/1024 = "1.50K",
            // and 3145728 (3·1024²) gives "3.00M".
            double kb = 1024f;
            //KB
            if (size < kb)
            {
                return size + "B";
            }
            else if (size < System.Math.Pow(kb, 2))
            {
                return (size / kb).ToString("f2") + "K";
            }
            else if (size < System.Math.Pow(kb, 3))
            {
                return (size / System.Math.Pow(kb, 2)).ToString("f2") + "M";
            }
            else if (size < System.Math.Pow(kb, 4))
            {
                return (size / System.Math.Pow(kb, 3)).ToString("f2") + "G";
            }
            // Sizes at or above 1024⁴ are always shown in T, however large they are.
            return (size / System.Math.Pow(kb, 4)).ToString("f2") + "T";
        }
    }
}
