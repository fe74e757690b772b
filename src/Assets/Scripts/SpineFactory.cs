/*
 * Pools Spine SkeletonAnimation objects by resource path. GetSpineAnimation reuses the most
 * recently returned object for that path, or builds a new one from Resources. RecoveryToPool
 * clears the object's tracks, resets its time settings and transform, deactivates it and files it
 * under its component name, which GetSpineAnimation sets to the path.
 */
using PelbeRio;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class SpineFactory : BSingleton<SpineFactory>
{
    public Dictionary<string, List<GameObject>> _spineObjs = new Dictionary<string, List<GameObject>>();

    protected override void Init()
    {
        _spineObjs = new Dictionary<string, List<GameObject>>();    
    }

    /// <summary>
    /// 获取一个SpineGameObject
    /// </summary>
    public GameObject GetSpineObject(string name, GameObject parent = null)
    {
        GameObject obj = null;

        SkeletonAnimation animation = GetSpineAnimation(name, parent);
        if (animation != null)
        {
            obj = animation.gameObject;
        }
        return obj;
    }

    /// <summary>
    /// 获取一个SpineAnimation
    /// </summary>
    public SkeletonAnimation GetSpineAnimation(string name, GameObject parent = null)
    {
        GameObject obj = null;
        SkeletonAnimation ani = null;

        // The pool is last in, first out: the newest pooled object is taken and removed from the
        // list.
        if (_spineObjs.ContainsKey(name))
        {
            List<GameObject> pool = _spineObjs[name];
            if (pool.Count > 0)
            {
                obj = pool[pool.Count - 1];
                pool.Remove(pool[pool.Count - 1]);
            }
        }

        if (obj == null)
        {
            obj = new GameObject();
            SkeletonDataAsset skeAsset = BuildSkeletonDataAsset(name);
            ani = SkeletonAnimation.AddToGameObject(obj, skeAsset);
            // This name is the pool key that RecoveryToPool reads, so it has to stay equal to the
            // path.
            ani.name = name;
        }
        else
        {
            ani = obj.GetComponent<SkeletonAnimation>();
        }

        // Without a parent, a reused object keeps the null parent and origin position that
        // RecoveryToPool gave it.
        if (parent != null)
        {
            obj.transform.parent = parent.transform;
            obj.layer = parent.layer;
        }
        obj.SetActive(true);
        return ani;
    }

    public void RecoveryToPool(GameObject spineObj)
    {
        if (spineObj == null) { return; }
        var ani = spineObj.GetComponent<SkeletonAnimation>();
        // An object with no SkeletonAnimation has no pool key, so it is destroyed instead of
        // pooled.
        if (ani == null)
        {
            Object.Destroy(spineObj);
            return;
        }
        string name = ani.name;
        if (!_spineObjs.ContainsKey(name))
        {
            _spineObjs.Add(name, new List<GameObject>());
        }
        ani.state.ClearTracks();
        ani.timeScale = 1;
        ani.unscaledTime = false;
        spineObj.transform.parent = null;
        spineObj.transform.position = Vector3.zero;
        spineObj.SetActive(false);
        _spineObjs[name].Add(spineObj);
    }

    public SkeletonDataAsset BuildSkeletonDataAsset(string path)
    {
        SkeletonDataAsset skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        skeletonDataAsset.fromAnimation = new string[0];
        skeletonDataAsset.toAnimation = new string[0];
        skeletonDataAsset.duration = new float[0];
        skeletonDataAsset.scale = .01f;
        skeletonDataAsset.defaultMix = .2f;

        // Only one atlas is built. It reads path + ".atlas" and uses a copy of path + "_Material",
        // so each built asset owns its own material.
        SpineAtlasAsset[] atlasAry = new SpineAtlasAsset[1];

        for (int i = 0; i < atlasAry.Length; i++)
        {
            SpineAtlasAsset asset = ScriptableObject.CreateInstance<SpineAtlasAsset>();
            asset.atlasFile = Resources.Load<TextAsset>(path + ".atlas");
            asset.materials = new Material[1];
            Material mat = Resources.Load<Material>(path + "_Material");
            asset.materials[0] = Object.Instantiate(mat);
            atlasAry[i] = asset;
        }
        skeletonDataAsset.atlasAssets = atlasAry;

        // The skeleton JSON loads from the bare path, so a path "monster/a" needs monster/a,
        // monster/a.atlas and monster/a_Material under Resources.
        skeletonDataAsset.skeletonJSON = Resources.Load<TextAsset>(path);

        return skeletonDataAsset;
    }
}
