using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace PelbeRio
{
    /// <summary>
    /// 资源包加载。配置 sourceJsonInfo.json（资源路径 -> 包名）由 ResUpdate 拷贝到持久化目录。
    /// 本工程不打AssetBundle，资源都在Resources：配置未加载或资源不在包内都返回null，ResMgr 回退到 Resources。
    /// </summary>
    public class BundleLoader
    {
        static string AB_CONFIG_NAME = "sourceJsonInfo.json";

        private Dictionary<string, string> _assetBundles;    //资源路径 -> 包名

        public IEnumerator LoadAbConfig()
        {
            string path = Path.Combine(ResUtils.GetPersistentPath(), AB_CONFIG_NAME);
            if (!File.Exists(path))
            {
                BLog.Log("没有资源包配置：" + path);
                yield break;
            }
            _assetBundles = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
        }

        public Object LoadAssetSync(string path)
        {
            string bundleName;
            if (_assetBundles == null || !_assetBundles.TryGetValue(path, out bundleName))
            {
                return null;
            }
            BLog.Log("资源 {0} 在包 {1} 内，不支持AssetBundle，改用Resources", path, bundleName);
            return null;
        }

        public IEnumerator LoadAssetAsync(string path, System.Action<Object> callback)
        {
            callback(LoadAssetSync(path));
            yield break;
        }

        public void UnloadAssetBundleByAsset(string path)
        {
        }
    }
}
