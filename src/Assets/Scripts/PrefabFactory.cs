/*
 * Instantiates prefabs from the Resources folder under "Prefabs/", loading each name once into a
 * static cache and returning a new instance on every call.
 */
using UnityEngine;
using System.Collections.Generic;


public static class PrefabFactory
{
    public static Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// 此方法只初始化预制件，并不处理预制件上的任何脚本。
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static GameObject createFromPrefab(string name)
    {
        GameObject prefab = null;
        // Later calls for the same name skip Resources.Load.
        if (_prefabs.ContainsKey(name))
        {
            prefab = _prefabs[name];
        }
        else
        {
            prefab = Resources.Load("Prefabs/" + name) as GameObject;
            _prefabs.Add(name, prefab);
        }
        return Object.Instantiate(prefab);
    }
}
