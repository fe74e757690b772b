/*
 * Pools frame-animation GameObjects by object name inside a singleton. GetFrameAnimate takes the
 * most recently returned object for a name, or builds a new one with that name and initialises its
 * FrameAnimature. RecoveryToPool deactivates an object and files it under its current name, so the
 * two calls pair up only while the name stays unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

using PelbeRio;

public class FrameAnimateFactory : BSingleton<FrameAnimateFactory>
{
    public Dictionary<string, List<GameObject>> _cache = new Dictionary<string, List<GameObject>>();

    protected override void Init()
    {
        _cache = new Dictionary<string, List<GameObject>>();
    }

    /// <summary>
    /// 获取一个帧动画
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name">会改变obj.name</param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public FrameAnimature GetFrameAnimate(string path, string name, int num, GameObject parent = null)
    {
        GameObject obj = null;

        // A reused object keeps the frame data it was built with, so path and num only matter when
        // a new object is made.
        if (_cache.ContainsKey(name))
        {
            List<GameObject> pool = _cache[name];
            if (pool.Count > 0)
            {
                obj = pool[pool.Count - 1];
                pool.Remove(pool[pool.Count - 1]);
            }
        }

        if (obj == null)
        {
            obj = new GameObject();
            obj.name = name;
            obj.AddComponent<FrameAnimature>().InitFrameData(path, num);
        }

        // With no parent given, a reused object stays under whatever parent it had.
        if (parent != null)
        {
            obj.transform.parent = parent.transform;
        }

        obj.SetActive(true);
        return obj.GetComponent<FrameAnimature>();
    }

    public void RecoveryToPool(GameObject obj)
    {
        if (obj == null) { return; }
        var anim = obj.GetComponent<FrameAnimature>();
        // Objects without a FrameAnimature are destroyed rather than pooled.
        if (anim == null)
        {
            Object.Destroy(obj);
            return;
        }
        string name = obj.name;

        if (!_cache.ContainsKey(name))
        {
            _cache.Add(name, new List<GameObject>());
        }
        obj.SetActive(false);
        _cache[name].Add(obj);
    }
}
