/*
 * Pools building objects per BuildingType so they can be reused instead of rebuilt.
 * GetBuildingObject takes the most recently recovered instance of the requested type, or builds a
 * new one through CreateBuildingObj, then activates its GameObject. Recover resets a building,
 * parents it under an inactive root and stores it for the next request. Both calls share the
 * _cache dictionary and the _cacheRoot object made in the constructor.
 */
using PelbeRio;
using System.Collections.Generic;
using UnityEngine;

public class BuildingFactory : BSingleton<BuildingFactory>
{
    public GameObject _cacheRoot;
    public Dictionary<BuildingType,List<BuildingBase>> _cache;

    public BuildingFactory()
    {
        _cacheRoot = new GameObject();
        _cacheRoot.name = "building_cache";
        // The root is kept inactive, so any building parented under it is hidden without changing
        // the building's own active flag.
        _cacheRoot.SetActive(false);

        _cache = new Dictionary<BuildingType, List<BuildingBase>>();
    }
    #region 对象获取，回收，创建
    public BuildingBase GetBuildingObject(BuildingType tp)
    {
        BuildingBase b = null;
        if(_cache.ContainsKey(tp))
        {
            var cacheList = _cache[tp];
            if(cacheList.Count > 0)
            {
                // Taking from the end of the list means the most recently recovered building is
                // reused first.
                b = cacheList[cacheList.Count - 1];
                cacheList.Remove(b);
            }
        }
        if(b == null)
        {
            b = CreateBuildingObj(tp);
        }
        // Reused and newly created objects are both activated here, but a reused one stays under
        // the inactive _cacheRoot and remains hidden until it is moved out.
        b._obj.SetActive(true);
        return b;
    }

    public void Recover(BuildingBase building)
    {
        BuildingType tp = building._type;
        if(_cache.ContainsKey(tp) == false)
        {
            // A type's list is created on its first recovery.
            _cache.Add(tp, new List<BuildingBase>());
        }
        building.ResetData();
        building._obj.transform.parent = _cacheRoot.transform;
        _cache[tp].Add(building);
    }
    private BuildingBase CreateBuildingObj(BuildingType tp)
    {
        BuildingBase b = null;
        switch(tp)
        {
            case BuildingType.ROAD:
                b = new Road();
                break;
            case BuildingType.OBSTACLE:
                b = new Obstacle();
                break;
            case BuildingType.SPRING:
                b = new TrapSpring();
                break;
            case BuildingType.ACCELERATE:
                b = new AccelerateBuild();
                break;
            case BuildingType.BANANA:
                b = new BananaBuilding();
                break;
            case BuildingType.GIANT_ENERGY:
                b = new EnergyGiant();
                break;
            case BuildingType.Z_ENERGY:
                b = new EnergyZRush();
                break;
            default:
                {
                    // Types without a dedicated subclass fall back to a plain BuildingBase that
                    // carries the type.
                    b = new BuildingBase(tp);
                    break;
                }
        }
        return b;
    }
    #endregion
}
