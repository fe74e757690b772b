/*
 * Answers every asset bundle call with nothing: config loading finishes at once, a sync load
 * returns null, an async load calls back with null before its first yield, and unloading does
 * nothing.
 */
using System.Collections;
using UnityEngine;

namespace PelbeRio
{
    /// <summary>
    /// 资源包加载。本工程不打AssetBundle，资源都在Resources：都返回null，ResMgr 回退到 Resources。
    /// </summary>
    public class BundleLoader
    {
        public IEnumerator LoadAbConfig()
        {
            yield break;
        }

        public Object LoadAssetSync(string path)
        {
            return null;
        }

        public IEnumerator LoadAssetAsync(string path, System.Action<Object> callback)
        {
            callback(null);
            yield break;
        }

        public void UnloadAssetBundleByAsset(string path)
        {
        }
    }
}
