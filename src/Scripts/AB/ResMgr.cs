/*
 * Loads assets by path and caches them, and keeps one object pool per prefab path for instances.
 * Each load tries the asset bundle loader first and falls back to Resources. The caches and pools
 * are static dictionaries that ignore case, so "UI/A" and "ui/a" share one entry. Sync and
 * coroutine methods share these maps, so a later call reuses what an earlier one loaded. Release
 * drops a path's cache entry, its pool and its bundle together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PelbeRio
{
    public class ResMgr : BMonoSingleton<ResMgr>
    {
        /// <summary>
        /// Read and written only when UseResItem is false.
        /// </summary>
        private static Dictionary<string, Object> resMap = new Dictionary<string, Object>(System.StringComparer.OrdinalIgnoreCase);    //所有加载的原始资源
        /// <summary>
        /// Cache used when UseResItem is true; each entry wraps the asset together with the time it
        /// was loaded.
        /// </summary>
        private static Dictionary<string, ResItem> resItemMap = new Dictionary<string, ResItem>(System.StringComparer.OrdinalIgnoreCase);    //所有加载的原始资源
        /// <summary>
        /// Holds one pool per prefab path; a pool is built on the first instance request and
        /// removed by Release.
        /// </summary>
        private static Dictionary<string, BPool> instGoPools = new Dictionary<string, BPool>(System.StringComparer.OrdinalIgnoreCase);    //所有OBJ池子

        /// <summary>
        /// Chooses which cache the load and release methods use; while it is true, resMap stays
        /// empty.
        /// </summary>
        static bool UseResItem = true;
        
        public BundleLoader bundleLoader { get; private set; }
        
        /// <summary>
        /// 加载资源管理器
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            bundleLoader = new BundleLoader();
        }

        public static bool Inited = false;
        /// <summary>
        /// 加载dll成功后调用的启动逻辑
        /// </summary>
        /// <returns></returns>
        public IEnumerator Init()
        {
            // Set before the config load finishes, so Inited being true does not mean the config
            // is ready.
            Inited = true;
            //提前加载一下
            yield return bundleLoader.LoadAbConfig();
        }

        /// <summary>
        /// Returns an instance from the pool for path and builds the pool from the prefab on first
        /// use; a missing prefab throws instead of returning null.
        /// </summary>
        public GameObject LoadGoSync(string path)
        {
            BPool pool;
            if (!instGoPools.TryGetValue(path, out pool))
            {
                GameObject model = LoadAssetSync<GameObject>(path);
                if (model == null)
                {
                    throw new System.Exception($"__not_found_prefab:{path}");
                }

                // The pool receives this manager's transform, which DontDestroyOnLoad keeps across
                // scene loads.
                pool = new BPool(path, model, this.transform);
                instGoPools.Add(path, pool);
            }
            return pool.Get();
        }

        /// <summary>
        /// 加载文件资源
        /// </summary>
        public T LoadAssetSync<T>(string path) where T : Object
        {
            // On a hit the cached asset is returned cast to T. On a miss the asset is loaded
            // through RealLoadSync, and only non-null results are cached, so a missing path is
            // looked up again on every call.
            if (UseResItem)
            {
                ResItem item;
                if (!resItemMap.TryGetValue(path, out item))
                {
                    Object obj = RealLoadSync(path);
                    if (obj == null)
                    {
                        return null;
                    }
                    item = new ResItem();
                    item.asset = obj;
                    item.createTime = System.DateTime.Now;
                    resItemMap.Add(path, item);
                }

                // If the cached asset is not a T, the cast yields null while the entry stays
                // cached.
                return item.asset as T;
            }
            else{
                Object obj;
                if (!resMap.TryGetValue(path, out obj))
                {
                    obj = RealLoadSync(path);
                    if (obj != null)
                    {
                        resMap.Add(path, obj);
                    }
                }
                if (obj == null)
                {
                    return null;
                }

                return obj as T;
            }
        }

        /// <summary>
        /// 加载文件资源 非缓存
        /// </summary>
        public Object LoadAssetSyncNotCache(string path)
        {
            // Bypasses both caches, so Release has nothing to drop for this result.
            return RealLoadSync(path);
        }
        
        /// <summary>
        /// A cached pool answers in the same frame. Otherwise the prefab loads as a coroutine, and
        /// the callback receives null if it is missing.
        /// </summary>
        public IEnumerator LoadGoAsync(string path, System.Action<GameObject> callback)
        {
            BPool pool;
            if (instGoPools.TryGetValue(path, out pool))
            {
                callback(pool.Get());
                yield break;
            }
            
            yield return StartCoroutine(LoadAssetAsync<GameObject>(path, (model) =>
            {
                if (model == null)
                {
                    callback(null);
                    BLog.LogError("__not_found_prefab:{0}", path);
                    return;
                }

                // Checked again because another LoadGoAsync for the same path may have built the
                // pool while this one waited, and Dictionary.Add would throw on the duplicate key.
                if (!instGoPools.TryGetValue(path, out pool))
                {
                    pool = new BPool(path, model, this.transform);
                    instGoPools.Add(path, pool);
                }
                callback(pool.Get());
            }));
        }

        /// <summary>
        /// 异步加载文件资源
        /// </summary>
        public IEnumerator LoadAssetAsync<T>(string path, System.Action<T> callback) where T : Object
        {
            if (UseResItem)
            {
                ResItem item;
                if (resItemMap.TryGetValue(path, out item))
                {
                    callback(item.asset as T);
                    yield break;
                }
                // Null results still reach the callback but are not cached.
                yield return StartCoroutine(RealLoadAsync(path, (o) =>
                {
                    item = new ResItem();
                    item.asset = o;
                    item.createTime = System.DateTime.Now;
                    if (o != null)
                    {
                        // Uses indexer assignment rather than Add, so an entry written by another
                        // load of the same path is overwritten instead of throwing.
                        resItemMap[path] = item;
                    }
                    callback(o as T);
                }));

            }
            else{
                Object obj;
                if (resMap.TryGetValue(path, out obj))
                {
                    callback(obj as T);
                    yield break;
                }

                yield return StartCoroutine(RealLoadAsync(path, (o) =>
                {
                    if (o != null)
                    {
                        resMap[path] = o;
                    }
                    callback(o as T);
                }));
            }
        }

        /// <summary>
        /// Builds the pool the same way as LoadGoSync, then passes instNum, 0 by default, to the
        /// pool's Preload.
        /// </summary>
        public void PreloadGo(string path, int instNum = 0)
        {
            BPool pool;
            if (!instGoPools.TryGetValue(path, out pool))
            {
                GameObject model = LoadAssetSync<GameObject>(path);
                if (model == null)
                {
                    throw new System.Exception($"__not_found_prefab:{path}");
                }

                pool = new BPool(path, model, this.transform);
                instGoPools.Add(path, pool);
            }

            pool.Preload(instNum);
        }

        public void RecoveryToPool(GameObject go)
        {
            // An object without a BPoolable is destroyed instead of pooled.
            BPoolable poolable = go.GetComponent<BPoolable>();
            if (poolable == null)
            {
                GameObject.Destroy(go);
                return;
            }

            RecoveryToPool(poolable);
        }

        public void RecoveryToPool(BPoolable poolable)
        {
            if (poolable == null)
            {
                return;
            }

            BPool pool;
            // No pool exists for the path, for example after Release removed it, so the object is
            // destroyed.
            if (!instGoPools.TryGetValue(poolable.path, out pool))
            {
                GameObject.Destroy(poolable.gameObject);
                return;
            }

            pool.Recovery(poolable);
        }

        /// <summary>
        /// Acts only if the path is in the active cache; an asset loaded only through
        /// LoadAssetSyncNotCache is left alone.
        /// </summary>
        public void Release(string path)
        {
            if (UseResItem)
            {
                ResItem item;
                if (!resItemMap.TryGetValue(path, out item))
                {
                    return;
                }
                // Cleared before removal so the ResItem no longer holds the asset.
                item.asset = null;
                resItemMap.Remove(path);
                BPool pool;
                if (!instGoPools.TryGetValue(path, out pool))
                {
                    // An asset with no pool still has its bundle unloaded.
                    bundleLoader.UnloadAssetBundleByAsset(path);
                    return;
                }

                // The pool is released and removed before its bundle is unloaded.
                pool.Release();
                instGoPools.Remove(path);
                bundleLoader.UnloadAssetBundleByAsset(path);
            }
            else
            {
                if (!resMap.ContainsKey(path))
                {
                    return;
                }

                resMap.Remove(path);

                BPool pool;
                if (!instGoPools.TryGetValue(path, out pool))
                {
                    bundleLoader.UnloadAssetBundleByAsset(path);
                    return;
                }

                pool.Release();
                instGoPools.Remove(path);
                bundleLoader.UnloadAssetBundleByAsset(path);
            }
        }

        public void UnloadUnusedAssets()
        {
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Tries the bundle first; Resources.Load runs only when the bundle loader returns null.
        /// </summary>
        Object RealLoadSync(string path)
        {
            Object res = bundleLoader.LoadAssetSync(path);

            if (res != null)
            {
                return res;
            }

            return Resources.Load(path);
        }

        IEnumerator RealLoadAsync(string path, System.Action<Object> callback)
        {
            bool loaded = false;

            // loaded is set only for a non-null bundle result, so a null result falls through to
            // Resources.LoadAsync, and the callback runs only once either way.
            yield return StartCoroutine(bundleLoader.LoadAssetAsync(path, (Object o) =>
            {
                if (o != null)
                {
                    callback(o);
                    loaded = true;
                }
            }));

            if (loaded)
            {
                yield break;
            }

            ResourceRequest request = Resources.LoadAsync(path);
            yield return request;
            if (request != null)
            {
                callback(request.asset);
            }
            else
            {
                callback(null);
            }
        }
    }
}
