/*
 * Prepares and runs hot updates of asset bundles and of the game dll. Init copies the bundle
 * config and the packaged dll from streaming assets to the persistent path. CheckUpdateSize or
 * CheckHotFixDownList compares a server file list with the locally recorded MD5s and fills
 * _needDownloadList. Download reads that list, fetches each file in turn, verifies its MD5 and
 * records it. DownloadDllFile fetches one dll separately and reports progress from 0 to 100 with a
 * status text.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelbeRio
{
    public class ResUpdate : BMonoSingleton<ResUpdate>
    {
        /// <summary>
        /// One server file entry; name is also the file name under the persistent path, and size is
        /// added to the download total.
        /// </summary>
        public class ResFileInfo
        {
            public string name;
            public string url;
            public string md5;
            public float size;
            public ResFileInfo(string _name,string _url, string _md5, float _size)
            {
                name = _name;
                url = _url;
                md5 = _md5;
                size = _size;
            }
        }

        /// <summary>
        /// One entry of the packaged bundle list read from streaming assets; the checks compare
        /// only its md5.
        /// </summary>
        class LogInfo
        {
            public string fileName;
            public string md5;
            public float size;
            public LogInfo(string _fileName, string _md5, float _size)
            {
                fileName = _fileName;
                md5 = _md5;
                size = _size;
            }
        }
        /// <summary>
        /// Filled by the check methods and read by Download; each check clears it first.
        /// </summary>
        private List<ResFileInfo> _needDownloadList = new List<ResFileInfo>();

        /// <summary>
        /// Relative to the streaming assets path; Init copies it to CACHE_DLL_NAME under the
        /// persistent path.
        /// </summary>
        static string APK_DLL_PATH = "bin/Data/Managed/Assembly-CSharp.dll";
        //下载后的缓存dll名
        static string CACHE_DLL_NAME = "Apk-CSharp.dll";

        //下载的dll名
        static string DOWN_DLL_NAME = "Assembly-CSharp.dll";

        static string ASSET_BUNDLES_ROOT = "AssetBundles";

        //记录需要的资源包名和版本，只有资源文件匹配此包内的文件名和md略才算命中
        static string AB_CONFIG_NAME = "sourceJsonInfo.json";

        //记录安装包里的资源包信息，文件名和资源版本名
        static string CHECK_OUT_JSON_NAME = "ABCheckOutInfo.json";

        /// <summary>
        /// 下载记录 只在下载时记录write只有启动时校验读
        /// </summary>
        List<LogInfo> _streamLogInfoList = new List<LogInfo>();

        /// <summary>
        /// Holds the request in flight during Download; _loadingCount counts verified files and
        /// _loadingTotal counts listed files, and both feed the progress values.
        /// </summary>
        WWW _currentWWW = null;
        Coroutine _loadingProgress = null;
        int _loadingCount = 0;
        int _loadingTotal = 0;

        /// <summary>
        /// 资源更新器
        /// </summary>
        public override void Awake()
        {
            base.Awake();
        }

        public static bool Inited = false;

        /// <summary>
        /// 初始加载
        /// </summary>
        public IEnumerator Init()
        {
            // Clears the lists and stops any progress coroutine, resetting the state left by an
            // earlier run.
            Inited = true;
            _needDownloadList.Clear();
            _streamLogInfoList.Clear();
            if (_loadingProgress != null)
                StopCoroutine(_loadingProgress);
            _loadingProgress = null;
            string cacheSourcePath = Path.Combine(ResUtils.GetPersistentPath(),AB_CONFIG_NAME);
            string streamSourcePath = $"{ResUtils.GetStreamingAssetsPath()}/{ASSET_BUNDLES_ROOT}/{AB_CONFIG_NAME}";
            // The config copy finishes before the dll copy starts, because each CopyFile coroutine
            // is yielded in turn.
            yield return StartCoroutine(ResUtils.CopyFile(streamSourcePath,cacheSourcePath));

            string cacheDllPath = Path.Combine(ResUtils.GetPersistentPath(),CACHE_DLL_NAME);
            string streamPath =  $"{ResUtils.GetStreamingAssetsPath()}/{APK_DLL_PATH}";

            yield return StartCoroutine(ResUtils.CopyFile(streamPath, cacheDllPath));
        }
        /// <summary>
        /// 下载更新新的Assembly-CSharp.dll
        /// </summary>
        public IEnumerator DownloadDllFile(ResFileInfo info, System.Action<float, string> callback)
        {
            BLog.Log($"XQ_startDown dll name:{info.name},url:{info.url}");
            using (WWW www = new WWW(info.url))
            {
                var str = string.Empty;
                bool done = false;
                // Polls once per frame end and reports progress from 0 to 100 with the downloaded
                // and total sizes formatted by ResUtils.GetFileSize.
                while (!www.isDone)
                {
                    var sizeProgress = ResUtils.GetFileSize(www.bytesDownloaded);
                    var sizeTotal = ResUtils.GetFileSize(System.Convert.ToInt32(info.size));
                    str = $"正在更新（{sizeProgress}/{sizeTotal}）";
                    BLog.Log(str);
                    if (callback != null)
                        callback(100 * www.progress, str);
                        
                    yield return new WaitForEndOfFrame();
                }
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        var fileFullName = Path.Combine(ResUtils.GetPersistentPath(), DOWN_DLL_NAME);
                        
                        BLog.Log($"down dll {info.url} success");
                        // Any older downloaded dll is deleted before the new bytes are written.
                        if (File.Exists(fileFullName))
                        {
                            File.Delete(fileFullName);
                        }
                        File.WriteAllBytes(fileFullName, www.bytes);
                        // On an MD5 mismatch the file is deleted, so no unchecked dll stays at the
                        // path, and done stays false.
                        if (ResUtils.CheckFileEqualMD5(fileFullName, info.md5))
                        {
                            done = true;
                            if (callback != null)
                                callback(100, "下载完成");
                        }
                        else
                        {
                            if (File.Exists(fileFullName))
                            {
                                File.Delete(fileFullName);
                            }
                            BLog.Log("下载dll数据错误，重新下载~");
                        }
                    }
                    catch (System.Exception e)
                    {
                        BLog.LogError($"DownloadDllFile {info.url} Error: {e.Message}");
                    }
                }
                // Any path that did not set done, whether a network error, a bad MD5 or an
                // exception, reports 0 with a failure text.
                if (!done && callback != null)
                    callback(0, "下载失败");

                www.Dispose();
                
            }
        }

        /// <summary>
        /// 检查大小
        /// </summary>
        public IEnumerator CheckUpdateSize(List<ResFileInfo> list, System.Action<float> callback)
        {
            var streamLogPath = Path.Combine(ResUtils.GetStreamingAssetsPath(), CHECK_OUT_JSON_NAME);
            using (WWW logwww = new WWW(streamLogPath))
            {
                yield return logwww;

                // If the packaged list cannot be read, _streamLogInfoList keeps its previous
                // value, which is empty after Init.
                if (logwww != null && string.IsNullOrEmpty(logwww.error))
                {
                    _streamLogInfoList = JsonConvert.DeserializeObject<List<LogInfo>>(logwww.text);
                }
                logwww.Dispose();
            }

            float needDownloadSize = 0;
            _needDownloadList.Clear();

            //检查比较差异
            foreach (ResFileInfo info in list)
            {
                // A recorded MD5 equal to the server's means the file is current. A recorded but
                // different MD5 goes straight to download without consulting the packaged list.
                if (ResRecord.CheckRecordFileExist(info.name))
                {
                    if (ResRecord.CheckRecordFileTime(info.name) == info.md5)
                    {
                        continue;
                    }
                }
                //在已有资源包里找到和对应资源包配置包中相同的名字和md5，则无需下载
                else if (_streamLogInfoList != null && _streamLogInfoList.Exists(s => s.md5 == info.md5))
                {
                    continue;
                }

                // Example: two files of size 1.5 and 2.0 that both need fetching give 3.5 as the
                // total passed to callback.
                _needDownloadList.Add(info);
                needDownloadSize += info.size;
            }
            //返回需要下载的文件总大小
            if (callback != null)
                callback(needDownloadSize);
        }

        /// <summary>
        /// 检查
        /// </summary>
        public bool CheckHotFixDownList(List<ResFileInfo> list)
        {
            // Same comparison as CheckUpdateSize but without the packaged list, so a file with no
            // record is always listed; returns whether anything was listed.
            bool needDownload = false;
            float needDownloadSize = 0;
            _needDownloadList.Clear();

            //检查比较差异
            using(var iter = list.GetEnumerator()){
                while(iter.MoveNext()){
                    var info = iter.Current;
                    if (ResRecord.CheckRecordFileExist(info.name))
                    {
                        if (ResRecord.CheckRecordFileTime(info.name) == info.md5)
                        {
                            continue;
                        }
                    }
                    needDownload = true;
                    _needDownloadList.Add(info);
                    needDownloadSize += info.size;
                }
            }
            return needDownload;
        }


        /// <summary>
        /// 下载热更新资源
        /// </summary>
        public IEnumerator Download(System.Action<float, string> onProgress)
        {
            // Disposes a request left over when an earlier Download coroutine was stopped
            // mid-request.
            if (_currentWWW != null)
            {
                _currentWWW.Dispose();
                _currentWWW = null;
            }
            _loadingCount = 0;
            _loadingTotal = _needDownloadList.Count;
            ResFileInfo retried = null;
            //逐个下载
            for (int i = 0; i < _loadingTotal; i++)
            {
                ResFileInfo info = _needDownloadList[i];
                BLog.Log($"XQ_startDown res name:{info.name},url:{info.url}");
                _currentWWW = new WWW(info.url);
                if (_loadingProgress != null)
                    StopCoroutine(_loadingProgress);
                // Files are fetched one at a time, and each request finishes before the next one
                // starts.
                yield return _currentWWW;
                if (_currentWWW.isDone && string.IsNullOrEmpty(_currentWWW.error))
                {
                    var fileFullName = Path.Combine(ResUtils.GetPersistentPath(), info.name);
                    try{
                        File.WriteAllBytes(fileFullName, _currentWWW.bytes);
                        BLog.Log($"下载完成{info.name},保存路径{fileFullName},检测校验md5");
                        // Only a file that passes the MD5 check is recorded, and that record is
                        // what the check methods later compare against.
                        if(ResUtils.CheckFileEqualMD5(fileFullName, info.md5))
                        {
                            ResRecord.RecordFileMD5(info.name, info.md5);
                        }else
                        {
                            BLog.Log($"{info.name} md5校验失败");
                            // A failed MD5 retries the same file once: i-- repeats the index, and
                            // retried blocks a second repeat. Example: with three files where the
                            // second fails twice, indexes run 0, 1, 1, 2 and _loadingCount ends at
                            // 2.
                            if (retried != info)
                            {
                                retried = info;
                                i--;
                            }
                            _loadingCount--;
                        }
                    }catch (System.Exception e)
                    {
                        BLog.Log("VersionControl" + e.Message);
                        _loadingCount--;
                    }
                }
                else
                {
                    _loadingCount--;
                }
                _currentWWW.Dispose();
                _currentWWW = null;
                // Every failure path decremented first, so only verified files advance the count.
                _loadingCount++;
                // Reports 100 times verified files over listed files, so 2 of 4 gives 50.
                LoadingItemCompleteProgress(onProgress);
            }
        }

        /// <summary>
        /// 更新进度
        /// </summary>
        IEnumerator LoadingItemProgress(System.Action<float, string> progress)
        {
            // Adds the current request's fraction to the finished files. Example: two files done
            // and the third at 0.5, out of four, gives 2.5/4. This is a 0 to 1 scale, unlike the 0
            // to 100 of LoadingItemCompleteProgress.
            while (_currentWWW != null && !_currentWWW.isDone)
            {
                if (progress != null)
                {
                    float itemLoadingCount = _currentWWW.progress + _loadingCount;
                    progress(itemLoadingCount / _loadingTotal, "");
                }
                yield return null;
            }
            // Cleared so that later StopCoroutine calls are skipped.
            _loadingProgress = null;
        }

        void LoadingItemCompleteProgress(System.Action<float, string> progress)
        {
            if (progress != null)
            {
                string str = $"正在更新资源文件...（{_loadingCount}/{_loadingTotal}）";
                progress(100.0f * _loadingCount / _loadingTotal, str);
            }
        }
    }
}
