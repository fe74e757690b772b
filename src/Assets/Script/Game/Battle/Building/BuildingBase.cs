/*
 * Holds the shared state of a battle building and the geometry that places it on a stage grid and
 * hit-tests it. SetBuildingData reads the table row, derives the footprint size and picture path,
 * and loads the sprite. SetToStageGrid then fixes the cell and stage and positions the object,
 * using the texture height that the sprite load left behind. IsInPoly and IsInArea test the
 * footprint in stage-stacked coordinates, and Damage switches to the damaged picture once.
 */
using PelbeRio;
using DG.Tweening;
using Proto;
using UnityEngine;

public class BuildingBase
{
    public GameObject _obj;
    public SpriteRenderer _sp;
    public bool _explodeAble;
    public bool _damaged;
    public bool _damageAble;
    public Table.TableBuild _cfg;
    public BuildingType _type;
    public int _buildingId;
    public int _areaX;
    public int _areaY;
    public float _width;
    public float _height;
    public float _texWidth;
    public float _texHeight;
    public string _picName;
    public int _belongStage;
    public int _gridX;
    public int _gridY;
    public float _x;
    public float _y;

    public BuildingBase(BuildingType tp)
    {
        _type = tp;
        _damageAble = true;
        _explodeAble = true;
        _obj = new GameObject();
        _sp = _obj.AddComponent<SpriteRenderer>();
    }
    public virtual void ResetData()
    {
        _cfg = null;
        _buildingId = -1;
        _damaged = false;
        _obj.SetActive(false);
        _texWidth = 0;
        _texHeight = 0;
    }
    public virtual void Process()
    {

    }
    public virtual void UpdateOrderInStage(int stageIdx)
    {
        Vector3 pos =_obj.transform.localPosition;
        pos.z = GetBuildingZOrder(stageIdx,_gridX,_gridY,_areaX);
        _obj.transform.localPosition = pos;
    }
    public virtual void RemoveSelf()
    {
        BSingleton<BuildingFactory>.I.Recover(this);
    }
    #region 设置建筑数据
    public virtual bool IsRoad()
    {
        return false;
    }
    public virtual void SetBuildingData(Table.TableBuild cfg)
    {
        _cfg = cfg;
        _buildingId =  cfg.id;
        _obj.name = "building" + cfg.type;

        // A single area value means a square footprint, so area {2} yields a 2 by 2 building.
        _areaX = cfg.area[0];
        if(cfg.area.Length > 1)
        {
            _areaY = cfg.area[1];
        }
        else
        {
            _areaY = _areaX;
        }
        _width = (City.GRID_SIZE * _areaX) * 0.01f;
        _height = (City.GRID_SIZE * _areaY) * 0.01f;

        if(cfg.iscommon == 1)
        {
            _picName = City.RES_CITY_COMMON + cfg.pic;
        }
        else
        {
            _picName = BattleMgr.I.GetCityPath() + cfg.pic;
        }
        UpdatePicture(_picName);
    }
    public virtual void SetToStageGrid(Stage stage,int x, int y)
    {
        _gridX = x;
        _gridY = y;
        _belongStage = stage._stageId;
        _obj.transform.parent = stage._obj.transform;
        UpdatePosition();
    }
    public virtual void UpdatePicture(string resName)
    {
        // If no sprite is found, the previous texture size stays; ResetData sets it back to 0.
        _sp.sprite = Utils.GetSpriteByName(resName);
        if(_sp.sprite != null)
        {
            _texWidth = _sp.sprite.rect.width * 0.01f;
            _texHeight = _sp.sprite.rect.height * 0.01f;
        }
    }
    public virtual void UpdatePosition()
    {
        // _x is the horizontal centre of the footprint, and _y lifts the object half its texture
        // height above the row, so UpdatePicture must run before this.
        _x = (_areaX / 2f + _gridX) * City.GRID_SIZE * 0.01f;
        _y = _texHeight / 2 + _gridY * City.GRID_SIZE * 0.01f;
        Vector3 pos = _obj.transform.localPosition;
        pos.x = _x;
        pos.y = _y;
        _obj.transform.localPosition = pos;
    }
    #endregion

    public bool ContainsGrid(int x,int y)
    {
        if(x >= _gridX && x < _gridX + _areaX
            && y >= _gridY && y < _gridY + _areaY)
        {
            return true;
        }
        return false;
    }
    public bool IsInPoly(int monsterWidth, int monsterHeight, Vector2[] poly)
    {
        if(!_damageAble)
        {
            return false;
        }

        float gridSize = City.GRID_SIZE * 0.01f;
        float stageHeight = gridSize * City.GRID_LINE;
        int startX = _gridX,endX = _gridX + _areaX;
        int startY = _gridY, endY = _gridY +_areaY;
        int shrink = 0;
        // For a building wider than the monster, a third of the monster width, by integer
        // division, is trimmed off each side. For example, monsterWidth 4 on a 6-wide building
        // trims 1 and tests columns _gridX+1 to _gridX+4.
        if(_areaX > monsterWidth)
        {
            shrink = Mathf.FloorToInt(monsterWidth / 3);
            startX += shrink;
            endX -= shrink;
        }

        Vector2 point = Vector2.zero;
        for(int i = startX;i < endX; i++)
        {
            for(int j = startY; j < endY; j++)
            {
                point.x = i * gridSize + gridSize / 2;
                // Cell centres are tested, and each stage adds GRID_LINE rows of height, so stages
                // stack vertically in one coordinate space.
                point.y = _belongStage * stageHeight + j * gridSize + gridSize / 2;
                if(IsPointInPolygon(point,poly))
                {
                    return true;
                }
            }
        }

        return false;
    }
    public bool IsInArea(Vector3 p1,Vector3 p2)
    {
        if(!_damageAble)
        {
            return false;
        }

        float gridSize = City.GRID_SIZE * 0.01f;
        float stageHeight = gridSize * City.GRID_LINE;
        // Only the centre half of the footprint counts, inset a quarter of the width and height on
        // each side. p1 is taken as the lower-left corner of the area and p2 as the upper-right.
        float left = _gridX * gridSize + _width / 4;
        float right = left + _width / 2;
        float bottom = _belongStage * stageHeight + _gridY * gridSize + _height / 4;
        float top = bottom + _height / 2;

        if(left < p2.x && right > p1.x && top > p1.y && bottom < p2.y)
        {//包住一部分即命中
            return true;
        }
        return false;
    }
    /// <summary>
    /// Uses even-odd ray casting: each edge whose ends straddle the point's y, with a crossing to
    /// the right of the point, flips the result. The loop starts with the edge from vertex 0 to the
    /// last vertex. Horizontal edges never reach the division, because the first test already
    /// fails.
    /// </summary>
    public bool IsPointInPolygon(Vector2 point,Vector2[] polygon)
    {
        int i;
        int polySides = polygon.Length - 1;
        bool oddNodes = false;
        float x = point.x, y = point.y;
        float polyX_0 = polygon[0].x;
        float polyY_0 = polygon[0].y;
        float polyX_i;
        float polyY_i;
        float polyX_j;
        float polyY_j;
        polyX_i = polyX_0;
        polyY_i = polyY_0;

        i = polySides;
        while (i >= 0)
        {
            polyX_j = polyX_i;
            polyY_j = polyY_i;
            polyX_i = polygon[i].x;
            polyY_i = polygon[i].y;
            if (((polyY_i > y) != (polyY_j > y))
                && ((x - polyX_i) < ((y - polyY_i)
                * (polyX_j - polyX_i) / (polyY_j - polyY_i))))
            {
                oddNodes = !oddNodes;
            }
            i--;
        }

        return oddNodes;
    }
    /// <summary>
    /// Returns true only on the first call. The damaged picture is the base name plus "_1", and
    /// repositioning follows because its height can differ.
    /// </summary>
    public virtual bool Damage()
    {
        if(_damaged == true)
        {//已经破坏
            return false;
        }
        _damaged = true;

        if(_sp != null)
        {
            UpdatePicture(_picName + "_1");
            UpdatePosition();
        }
        return true;
    }

    public static float GetRoadZOrder()
    {
        return (City.Z_MAX - (City.Z_GROUND + 2)) * 0.01f;
    }
    /// <summary>
    /// 根据stage计算z值，1000是1张地图的基数，stage越小z越大，比例为0.01。
    /// </summary>
    public static float GetBuildingZOrder(int stageIdx,int gridX,int gridY,int areaX)
    {
        // Each stage index subtracts 1000 before scaling, and lower rows and columns nearer the
        // middle subtract more. For example, gridX 2 and areaX 3 give a centre column of (2+2+3)/2
        // = 3 by integer division.
        int stage0 = stageIdx * 1000;
        float a =  City.GRID_COL_MAX / 2f;
        int x = (gridX + gridX + areaX) / 2;
        float low0 = (City.GRID_LINE - gridY) * a;
        float low1 =  a - Mathf.Abs(x - a);
        return (City.Z_MAX - (stage0 + low0 + low1))*0.01f;
    }
}
