/*
 * Keeps a record for each file under the persistent data path, stored in PlayerPrefs under the
 * file name as "md5&writeTime". A file's MD5 can then be reused until its last-write time changes.
 * Also saves and reads a version string, and extracts the fourth dot-separated part of it as a
 * hotfix count.
 */
using System.IO;
using UnityEngine;

namespace PelbeRio
{
    public static class ResRecord
    {
        /// <summary>
        /// 计算文件md5并记录
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="md5">md5不为空只记录，不重复计算</param>
        /// <returns>返回文件md5</returns>
        public static string RecordFileMD5(string fileName, string md5 = "")
        {
            string path = Path.Combine(ResUtils.GetPersistentPath(), fileName);
            // A caller that already knows the hash passes it in, and the file is not re-hashed.
            if (string.IsNullOrEmpty(md5))
            {
                // GetFileMD5 returns an empty string for a missing or unreadable file, and that
                // empty hash is then recorded.
                md5 = ResUtils.GetFileMD5(path);
            }

            // The time is turned into text with the default DateTime formatting, the same way
            // CheckRecordFileTime formats it, so the two strings compare equal while the write
            // time and culture stay the same.
            System.DateTime fileTime = File.GetLastWriteTime(path);
            // The '&' separator is what CheckRecordFileTime splits on, with the hash at index 0
            // and the time at index 1.
            string saveInfo = $"{md5}&{fileTime}";
            PlayerPrefs.SetString(fileName, saveInfo);
            return md5;
        }

        /// <summary>
        /// 资源文件是否存在
        /// </summary>
        /// <returns>bool .</returns>
        /// <param name="fileName">File name.</param>
        public static bool CheckRecordFileExist(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            // With no record, this returns false even if the file itself exists.
            if (!PlayerPrefs.HasKey(fileName))
            {
                return false;
            }
            string fileFullName = Path.Combine(ResUtils.GetPersistentPath(), fileName);
            if (!File.Exists(fileFullName))
            {
                // A record whose file has disappeared is deleted, so later calls fail at the
                // HasKey check.
                PlayerPrefs.DeleteKey(fileName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查是否文件存在安装包中在安装包中
        /// </summary>
        /// <returns><c>true</c> if this instance check file exist in apk the specified fileName; otherwise, <c>false</c>.</returns>
        /// <param name="fileName">File name.</param>
        public static bool CheckFileExistInApk(string fileName)
        {
            return false;
        }

        /// <summary>
        /// 检查记录文件是否正确，有返回MD5
        /// </summary>
        /// <returns>The record file time.</returns>
        /// <param name="fileName">File name.</param>
        public static string CheckRecordFileTime(string fileName)
        {
            // For a key that was never set, GetString returns an empty string. Splitting it yields
            // one element, so the hash is computed and recorded fresh.
            string[] savedInfo = PlayerPrefs.GetString(fileName).Split(new char[] { '&' });
            if (savedInfo.Length < 2)
            {
                return RecordFileMD5(fileName);
            }
            string savedTime = savedInfo[1];
            System.DateTime fileTime = File.GetLastWriteTime(Path.Combine(ResUtils.GetPersistentPath(), fileName));
            string fileSaveTime = $"{fileTime}";
            // A changed write time means the file was rewritten, so it is hashed again. Otherwise
            // the stored hash is returned without reading the file.
            if (!savedTime.Equals(fileSaveTime))
            {
                return RecordFileMD5(fileName);
            }
            return savedInfo[0];
        }

        static string NEW_VERSION = "newVersion";
        /// <summary>
        /// 保存新的版本号
        /// </summary>
        /// <param name="newVersion"></param>
        public static void SaveNewVersion(string newVersion)
        {
            PlayerPrefs.SetString(NEW_VERSION, newVersion);
        }

        /// <summary>
        /// 获取升级过的新版本
        /// </summary>
        /// <returns></returns>
        public static string GetSavedVersion()
        {
            string version = string.Empty;
            if (!PlayerPrefs.HasKey(NEW_VERSION))
            {
                return version;
            }
            // A key that exists but holds an empty string is also reported as no version.
            string newIdVersion = PlayerPrefs.GetString(NEW_VERSION);
            if (!string.IsNullOrEmpty(newIdVersion))
            {
                version = newIdVersion;
            }
            return version;
        }

        /// <summary>
        /// 获取热更次数
        /// </summary>
        /// <returns></returns>
        public static string GetHotFixVersion()
        {
            string hotfix = "0";
            string savedVersion = GetSavedVersion();
            if (string.IsNullOrEmpty(savedVersion))
            {
                return hotfix;
            }
            string[] strs = savedVersion.Split('.');
            if (strs.Length < 4)
            {
                return hotfix;
            }
            hotfix = strs[3];

            return hotfix;
        }
    }
}
