/*
 * Models one horizontal band of the city as a grid of cells: StageGrids records which cells are
 * taken, and Stage keeps the buildings and roads placed on them. CreateBuildingData clears the
 * band and then has StageRule lay roads linked to the previous band, followed by obstacles, gold
 * buildings, traps and finally random big, small, tree and other buildings. Because
 * AddBuildingToGrid marks cells as used, pieces placed earlier claim their cells first. The damage
 * methods find buildings by polygon, area or position and send each hit through
 * TryToDamageBuilding.
 */
using System.Collections.Generic;
using PelbeRio;
using UnityEngine;

public class Stage
{
    /// <summary>
    /// -1 while the band holds no generated content; otherwise the id that sets this band's
    /// vertical offset in DamageBuildingWithStagePos.
    /// </summary>
    public int _stageId = -1;
    public GameObject _obj;
    public StageGrids _grids;
    public List<BuildingBase> _builds;
    public List<Road> _roads;
    
    public Stage()
    {
        _obj = new GameObject();
        _grids = new StageGrids();
        _builds = new List<BuildingBase>();
        _roads = new List<Road>();
    }

    /// <summary>
    /// Every building and road gets RemoveSelf before the lists are cleared, and the occupied cells
    /// are freed as well.
    /// </summary>
    public void ResetData()
    {
        _stageId = -1;
        _grids.ResetData();
        foreach (BuildingBase building in _builds)
        {
            building.RemoveSelf();
        }
        _builds.Clear();
        foreach (Road road in _roads)
        {
            road.RemoveSelf();
        }
        _roads.Clear();
    }

    /// <summary>
    /// building also has sort with other obstacles.
    /// </summary>
    public void OrderBuildings(int idx)
    {
        foreach (BuildingBase building in _builds)
        {
            building.UpdateOrderInStage(idx);
        }
    }

    public void AddBuildingToGrid(BuildingBase building, int x, int y)
    {
        building.SetToStageGrid(this, x, y);
        _grids.UseGrid(x, y, building._areaX, building._areaY);

        // Roads go into a separate list, so GetGridBuilding and the damage methods never see them.
        if (building._type == BuildingType.ROAD)
        {
            _roads.Add(building as Road);
        }
        else
        {
            _builds.Add(building);
        }
    }

    public void CreateBuildingData(int id, StageRule rule, Stage preStage)
    {
        ResetData();
        _stageId = id;
        // Roads are placed first and relinked only once all of them exist, because
        // RefreshLinkState receives both this band and the previous one.
        rule.CreateRoads(this, preStage);
        foreach (Road road in _roads)
        {
            road.RefreshLinkState(this, preStage);
        }
        rule.CreateObstacle(this);
        rule.CreateGoldBuilding(this);
        rule.CreateTraps(this);
        rule.CreateBuildingWithRandList(this, rule._bigList, City.BUILDING_BIG, BuildingType.BIG);
        rule.CreateBuildingWithRandList(this, rule._smallList, City.BUILDING_SMALL, BuildingType.SMALL);
        rule.CreateBuildingWithRandList(this, rule._treeList, City.BUILDING_TREE, BuildingType.TREE);
        rule.CreateBuildingWithRandList(this, rule._etcList, City.BUILDING_ETC, BuildingType.ETC);
    }

    public List<Road> GetTopRoad()
    {
        List<Road> roads = new List<Road>();
        foreach (Road road in _roads)
        {
            // Keeps vertical roads whose top edge touches the band's top row, that is, where gridY
            // + areaY equals GRID_LINE.
            if (road._gridY == City.GRID_LINE - road._areaY && road._dir == RoadDir.VERTICAL)
            {
                roads.Add(road);
            }
        }
        return roads;
    }

    public BuildingBase GetGridBuilding(int x, int y)
    {
        // An empty cell skips the scan. Out-of-range coordinates count as not empty in
        // CheckGridEmpty, so they fall through to the scan.
        if (_grids.CheckGridEmpty(x, y))
        {
            return null;
        }
        foreach (BuildingBase building in _builds)
        {
            if (building.ContainsGrid(x, y))
            {
                return building;
            }
        }
        return null;
    }

    public Road GetGridRoad(int x, int y)
    {
        if (_grids.CheckGridEmpty(x, y))
        {
            return null;
        }
        foreach (Road road in _roads)
        {
            if (road.ContainsGrid(x, y))
            {
                return road;
            }
        }
        return null;
    }

    public void TryToDamageBuilding(BuildingBase building)
    {
        // When Damage returns true, the map handles the explosion. Destroying an obstacle then
        // calls Damage on every obstacle in the same row, with no separate OnBuildingExplode for
        // those.
        if (building.Damage())
        {
            BattleMgr.I.GetMap().OnBuildingExplode(building);
            if (building._type == BuildingType.OBSTACLE)
            {
                int rowNum = building._gridY;
                for (int i = 0; i < City.GRID_COL_MAX; i++)
                {
                    BuildingBase rowBuilding = GetGridBuilding(i, rowNum);
                    if (rowBuilding != null && rowBuilding._type == BuildingType.OBSTACLE)
                    {
                        rowBuilding.Damage();
                    }
                }
            }
        }
    }

    public void DamageBuildingInPoly(int monsterWidth, int monsterHeight, Vector2[] poly)
    {
        foreach (BuildingBase building in _builds)
        {
            if (building._damageAble && !building._damaged && building.IsInPoly(monsterWidth, monsterHeight, poly))
            {
                TryToDamageBuilding(building);
            }
        }
    }

    public void DamageBuildingInArea(Vector3 p1, Vector3 p2)
    {
        foreach (BuildingBase building in _builds)
        {
            if (building._damageAble && !building._damaged && building.IsInArea(p1, p2))
            {
                TryToDamageBuilding(building);
            }
        }
    }

    public void DamageBuildingWithStagePos(float x, float y)
    {
        float size = City.GRID_SIZE * 0.01f;
        int gridX = Mathf.FloorToInt(x / size);
        // Converts a point to cells by removing this band's offset of _stageId * GRID_LINE rows.
        // With cell size s, y = (_stageId * GRID_LINE + 2.5) * s maps to row 2.
        int gridY = Mathf.FloorToInt((y - _stageId * City.GRID_LINE * size) / size);
        BuildingBase building = GetGridBuilding(gridX, gridY);
        if (building != null && building._damageAble && !building._damaged)
        {
            TryToDamageBuilding(building);
        }
    }
}

public class StageGrids
{
    public int _col;
    public int _line;
    /// <summary>
    /// Occupancy indexed [column, row], where true means taken.
    /// </summary>
    public bool[,] _tags;
    
    public StageGrids()
    {
        _col = City.GRID_COL_MAX;
        _line = City.GRID_LINE;
        _tags = new bool[_col, _line];
    }

    public void ResetData()
    {
        for (int i = 0; i < _col; i++)
        {
            for (int j = 0; j < _line; j++)
            {
                _tags[i, j] = false;
            }
        }
    }

    public bool CheckGridEmpty(int x, int y, int areaX = 1, int areaY = 1)
    {
        int right = x + areaX;
        int top = y + areaY;
        // A footprint that sticks out of the grid is reported as not empty, so placements checked
        // here stay inside the edges.
        if (x < 0 || right > _col || y < 0 || top > _line)
        {
            return false;
        }
        for (int i = x; i < right; i++)
        {
            for (int j = y; j < top; j++)
            {
                if (_tags[i, j])
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void UseGrid(int x, int y, int areaX, int areaY)
    {
        int right = x + areaX;
        int top = y + areaY;
        for (int i = x; i < right; i++)
        {
            for (int j = y; j < top; j++)
            {
                _tags[i, j] = true;
            }
        }
    }

    /// <summary>
    /// get List based on floor.
    /// </summary>
    public List<GridPos> GetFreeAbleList(int areaX, int areaY, int limitSide = 0)
    {
        List<GridPos> poses = new List<GridPos>();
        // Columns keep limitSide cells free on both sides. With 10 columns, limitSide 1 and areaX
        // 2, x runs from 1 to 7, so the footprint ends by column 8. CheckGridEmpty rejects rows
        // too high to fit.
        for (int i = limitSide; i <= City.GRID_COL_MAX - limitSide - areaX; i++)
        {
            for (int j = 0; j < City.GRID_LINE; j++)
            {
                if (CheckGridEmpty(i, j, areaX, areaY))
                {
                    poses.Add(new GridPos(i, j));
                }
            }
        }
        return poses;
    }
}
