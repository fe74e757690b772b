/*
 * Creates the finish sprite under the map at z 0.01 below the road depth. When the current city's
 * distance is positive, it moves the sprite to the map's y for that distance. CleanSp destroys the
 * sprite after two seconds.
 */
using PelbeRio;
using Game.User;
using UnityEngine;

public class FinishLine
{
    private GameObject objSp;
    private Vector3 pos;
    private CityMap _map;
    public void UpdateLine()
    {
        _map = BattleMgr.I.GetMap();
        objSp = Utils.NewSpriteObject(_map.gameObject, "city/other/finish", 0, "");
        pos = objSp.transform.localPosition;
        pos.z = BuildingBase.GetRoadZOrder() - 0.01f;
        var cityCfg = Table.DataCache.GetTableData<Table.TableMap>(c => c.id == BSingleton<ClientData>.I.CurCityId);
        int distance = cityCfg.distance;
        if (distance > 0)
        {
            pos.y = _map.GetScoreTruePositionY(distance);
            Vector3 point = new Vector3(0, pos.y, pos.z);
            objSp.SetActive(true);
            objSp.transform.localPosition = point;
        }
    }
    public void CleanSp()
    {
        GameObject.Destroy(objSp, 2);
    }
}
