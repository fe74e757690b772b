/*
 * Turns one city's building table into stage layouts. Change sorts the city's TableBuild rows by
 * type into road, bomb, obstacle, gold, trap and filler lists, and the Create methods then fill a
 * Stage's grid from those lists. Roads are laid as lines of road-size tiles that carry on from the
 * previous stage's top row. Obstacles, gold and traps are spaced along the whole run by
 * SpecialBuildingRule.next, a global line that moves on by a random gap after each placement.
 * Change must run before any Create call, because _roadCfg and _roadSize come from it, and
 * ResetData rewinds the spacing.
 */
using System;
using System.Collections.Generic;
using PelbeRio;
using Table;
using UnityEngine;

public class StageRule
{
    public TableMap _cityCfg;
    /// <summary>
    /// Last BOMB row found for the city, or null when it has none.
    /// </summary>
    public TableBuild _bombCfg;
    /// <summary>
    /// Obstacle, gold and trap rows are wrapped in SpecialBuildingRule because each keeps its own
    /// spacing state.
    /// </summary>
    public List<SpecialBuildingRule> _obsList;
    public List<SpecialBuildingRule> _goldList;
    public List<SpecialBuildingRule> _traps;
    /// <summary>
    /// Filler rows with no spacing rule, picked at random by CreateBuildingWithRandList.
    /// </summary>
    public List<TableBuild> _bigList;
    public List<TableBuild> _smallList;
    public List<TableBuild> _treeList;
    public List<TableBuild> _etcList;

    /// <summary>
    /// Last ROAD row found; _roadSize is its area[0], the side of every road tile and the step both
    /// road layouts align to.
    /// </summary>
    public TableBuild _roadCfg;
    public int _roadSize;

    public StageRule ()
    {
        _cityCfg = null;
        _roadCfg = null;
        _roadSize = 0;
        _obsList = new List<SpecialBuildingRule> ();
        _goldList = new List<SpecialBuildingRule> ();
        _traps = new List<SpecialBuildingRule> ();
        _bigList = new List<TableBuild> ();
        _smallList = new List<TableBuild> ();
        _treeList = new List<TableBuild> ();
        _etcList = new List<TableBuild> ();
    }


    /// <summary>
    /// cityCfg must be non-null because the filter reads its id. When several ROAD or BOMB rows
    /// exist, the last one returned wins, and rows of any other type are ignored.
    /// </summary>
    public void Change (TableMap cityCfg)
    {
        _cityCfg = cityCfg;

        // Clearing first keeps rows of the previous city out of the new lists.
        _roadCfg = null;
        _bombCfg = null;
        _obsList.Clear ();
        _goldList.Clear ();
        _traps.Clear ();
        _bigList.Clear ();
        _smallList.Clear ();
        _treeList.Clear ();
        _etcList.Clear ();
        List<TableBuild> buildList = DataCache.GetTableDataList<TableBuild> (
            b => {
                return b.cityid == cityCfg.id;
            }
        );
        foreach (var cfg in buildList) {
            if (cfg.type == (int)BuildingType.ROAD) {
                _roadCfg = cfg;
                _roadSize = cfg.area [0];
            } else if (cfg.type == (int)BuildingType.OBSTACLE) {
                SpecialBuildingRule obs = new SpecialBuildingRule ();
                obs.SetData (cfg);
                _obsList.Add (obs);
            } else if (cfg.type == (int)BuildingType.GOLD) {
                SpecialBuildingRule gold = new SpecialBuildingRule ();
                gold.SetData (cfg);
                _goldList.Add (gold);
            } else if (cfg.type == (int)BuildingType.TRAP_SPEEDUP ||
                cfg.type == (int)BuildingType.TRAP_CONTROL ||
                cfg.type == (int)BuildingType.TRAP_ENERGY ||
                cfg.type == (int)BuildingType.ENERGY_GIANT ||
                cfg.type == (int)BuildingType.ENERGY_Z) {
                // Trap kinds and the two energy buildings share one list, so
                // FreshEnergyBuildingAble can gate them together.
                SpecialBuildingRule trap = new SpecialBuildingRule ();
                trap.SetData (cfg);
                _traps.Add (trap);
            } else if (cfg.type == (int)BuildingType.BOMB) {
                _bombCfg = cfg;
            } else if (cfg.type == (int)BuildingType.BIG) {
                _bigList.Add (cfg);
            } else if (cfg.type == (int)BuildingType.SMALL) {
                _smallList.Add (cfg);
            } else if (cfg.type == (int)BuildingType.TREE) {
                _treeList.Add (cfg);
            } else if (cfg.type == (int)BuildingType.OTHER) {
                _etcList.Add (cfg);
            }
        }

        // Runs after the lists are filled so the new trap rules get their able flag.
        FreshEnergyBuildingAble ();
    }

    /// <summary>
    /// Setting next to 0 makes CheckSpecialBuildAble draw a fresh first gap. Traps also reload
    /// range, because CreateTraps scales it in place.
    /// </summary>
    public void ResetData ()
    {
        foreach (var obs in _obsList) {
            obs.next = 0;
        }
        foreach (var gold in _goldList) {
            gold.next = 0;
        }
        foreach (var trap in _traps) {
            trap.ResetRange ();
            trap.next = 0;
        }
    }

    /// <summary>
    /// Energy buildings are enabled only when the user owns the matching gene; every other trap
    /// rule is enabled. Being public, it can be rerun to refresh the flags without rebuilding the
    /// lists.
    /// </summary>
    public void FreshEnergyBuildingAble ()
    {
        foreach (var trap in _traps) {
            if (trap.cfg.type == (int)BuildingType.ENERGY_GIANT) {
                trap.able = Game.User.ClientData.I.CheckGeneExist (SkillType.GIANT);
            } else if (trap.cfg.type == (int)BuildingType.ENERGY_Z) {
                trap.able = Game.User.ClientData.I.CheckGeneExist (SkillType.Z_RUSH);
            }
            else {
                trap.able = true;
            }
        }
    }

    /// <summary>
    /// Stage 0 has no predecessor, so it gets a fixed starting layout; later stages extend the
    /// roads reaching preStage's top row.
    /// </summary>
    public void CreateRoads (Stage stage, Stage preStage)
    {
        if (stage._stageId == 0) {
            CreateFirstStageRoads (stage);
            return;
        }

        CreateStageRoads (stage, preStage);
    }

    public void CreateFirstStageRoads (Stage stage)
    {
        //横向路
        //将横向路起始点的纵坐标定下来
        int centLine = City.GRID_LINE;
        int width = City.GRID_COL_MAX;
        int center = Mathf.FloorToInt (width / 2);
        // Width / 2 is already integer division. begLine is rounded down and center up to a
        // multiple of _roadSize so tiles sit on the road grid. For example, GRID_LINE 20 with
        // _roadSize 3 turns begLine 17 into 15, and center 7 with _roadSize 2 becomes 8.
        int begLine = centLine - _roadSize;
        if (center % _roadSize != 0) {
            center += _roadSize - center % _roadSize;
        }
        if (begLine % _roadSize != 0) {
            begLine -= begLine % _roadSize;
        }

        // The vertical road below runs up to begLine inclusive, but that cell is already filled
        // here, so the junction keeps the horizontal tile.
        CreateRoadLine (stage, 0, begLine, width - 1, LinkDir.RIGHT);
        int probability = Util.RandomInt (0, 100);
        LinkDir dir = probability < 50 ? LinkDir.LEFT : LinkDir.RIGHT;
        // On the left branch the vertical road sits one tile left of center and the row-0 branch
        // runs to the left edge; otherwise it stays at center and runs right.
        int xcent = probability < 50 ? center - _roadSize : center; //给一个偏移
        CreateRoadLine (stage, xcent, 0, begLine, LinkDir.UP);
        if (dir == LinkDir.RIGHT) {
            CreateRoadLine (stage, xcent, 0, width - 1, dir);
        } else {
            CreateRoadLine (stage, xcent, 0, 0, dir);
        }
    }

    /// <summary>
    /// step is how many roads may go up through this stage: 2 on stage 1 or when the roll is above
    /// 60, otherwise 1. Roads continued from preStage use it up first, and whatever is left becomes
    /// new vertical roads.
    /// </summary>
    public void CreateStageRoads (Stage stage, Stage preStage)
    {
        int centLine = City.GRID_LINE;
        int width = City.GRID_COL_MAX;
        int pro = Util.RandomInt (0, 100);
        int step = 1;
        if (pro > 60 || stage._stageId == 1) {
            step = 2;
        }
        List<Road> topRoad = preStage.GetTopRoad ();
        LinkDir tmpDir;
        int optStep = step;
        int pre_xline = -100;
        if (topRoad.Count > 0) {
            for (int i = 0; i < topRoad.Count; i++) {
                Road preRoad = topRoad [i];
                pro = Util.RandomInt (0, 100);
                // The more stages a road has run through, the harder it is to continue: with
                // _continueNum 2 the roll must exceed 70.
                if (pro - preRoad._continueNum * 10 > 50 && optStep > 0) {
                    pre_xline = preRoad._gridX;
                    CreateRoadLine (stage, preRoad._gridX, 0, centLine - 1, LinkDir.UP);
                    Road onNewRoad = stage.GetGridRoad (preRoad._gridX, centLine - 1);
                    if (onNewRoad != null) {
                        // The count is carried onto this stage's tile at row centLine - 1, so each
                        // further stage raises the bar by another 10.
                        onNewRoad._continueNum = preRoad._continueNum + 1;
                    }
                    optStep -= 1;
                } else {
                    tmpDir = LinkDir.RIGHT;
                    // A road that does not continue turns at row 0 toward the nearer edge: left
                    // when its column is below width / 2.
                    if (preRoad._gridX < width / 2) {
                        tmpDir = LinkDir.LEFT;
                    }
                    CreateRoadLine (stage, preRoad._gridX, 0, tmpDir == LinkDir.LEFT ? 0 : width - 1, tmpDir);
                }
            }
        }

        // A new column is drawn from [2 * _roadSize, width - 3 * _roadSize) and must lie more than
        // four road sizes from pre_xline, with up to 200 tries. If every try is too close, pro
        // stays -1 and that road is skipped.
        int space = _roadSize * 4;
        int xline = 0;
        for (int i = 0; i < optStep; i++) {
            xline = 0;
            do {
                xline++;
                pro = Util.RandomInt (_roadSize * 2, width - _roadSize * 3);
                if (pro <= pre_xline + space && pro >= pre_xline - space) {
                    pro = -1;
                } else {
                    break;
                }
            } while (xline < 200);
            if (pro < 0) {
                continue;
            }
            // Rounded up to the road grid; for example, 7 with _roadSize 3 becomes 9.
            if (pro % _roadSize != 0) {
                pro += _roadSize - pro % _roadSize;
            }
            CreateRoadLine (stage, pro, 0, centLine - 1, LinkDir.UP);
            pre_xline = pro;
            // With no road under this column in preStage's top row, the new road gets a row-0
            // branch toward a random side. Otherwise the old road is marked as linked upward and
            // its texture is redrawn.
            Road preRoad = preStage.GetGridRoad (pre_xline, centLine - 1);
            if (preRoad == null) {
                tmpDir = LinkDir.RIGHT;
                if (Util.RandomInt (0, 100) < 50) {
                    tmpDir = LinkDir.LEFT;
                }
                CreateRoadLine (stage, pre_xline, 0, tmpDir == LinkDir.LEFT ? 0 : width - 1, tmpDir);
            } else {
                preRoad.SetLinkState (LinkDir.UP, true);
                preRoad.ResetTextureWithLinkState ();
            }
        }
    }

    /// <summary>
    /// Lays tiles every _roadSize from (x, y) and skips any spot that is not empty, so crossings
    /// keep the tile already there. UP and DOWN both step upward from y to end inclusive, RIGHT
    /// runs to end inclusive, and LEFT ignores end and runs to column 0. For example, x 4 and end 9
    /// going right with _roadSize 2 places tiles at 4, 6 and 8.
    /// </summary>
    public void CreateRoadLine (Stage stage, int x, int y, int end, LinkDir dir)
    {
        Road road = null;
        switch (dir) {
        case LinkDir.UP:
        case LinkDir.DOWN:
            int beg = y;
            while (beg <= end) {
                if (stage._grids.CheckGridEmpty (x, beg, _roadSize, _roadSize)) {
                    road = BSingleton<BuildingFactory>.I.GetBuildingObject (BuildingType.ROAD) as Road;
                    road.SetBuildingData (_roadCfg);
                    road.SetRoadDirection (RoadDir.VERTICAL);
                    stage.AddBuildingToGrid (road, x, beg);
                }
                beg += _roadSize;
            }
            break;
        default:
            int step = (dir == LinkDir.RIGHT ? 1 : -1);
            int begX = x;
            while (step > 0 ? begX <= end : begX >= 0) {
                if (stage._grids.CheckGridEmpty (begX, y, _roadSize, _roadSize)) {
                    road = BSingleton<BuildingFactory>.I.GetBuildingObject (BuildingType.ROAD) as Road;
                    road.SetBuildingData (_roadCfg);
                    road.SetRoadDirection (RoadDir.HORIZONTAL);
                    stage.AddBuildingToGrid (road, begX, y);
                }
                begX += step * _roadSize;
            }
            break;
        }
    }


    public void CreateObstacle (Stage stage)
    {
        // curLine is the global line at the top of this stage; stage 2 with GRID_LINE 20 gives 60,
        // and a rule is due once its next is at or below that.
        int curLine = (stage._stageId + 1) * City.GRID_LINE;
        int i = 0;
        SpecialBuildingRule obsRule;
        for (; i < _obsList.Count; i++) {
            obsRule = _obsList [i];
            if (CheckSpecialBuildAble (obsRule, curLine)) {
                int bWidth = obsRule.cfg.area [0];
                int bHeight = bWidth;
                if (obsRule.cfg.area.Length > 1) {
                    bHeight = obsRule.cfg.area [1];
                }
                // The row is next taken within the stage; a row too high for the piece is pulled
                // down by GRID_LINE - bHeight. For example, next 59, GRID_LINE 20 and bHeight 2
                // give row 19, then 1.
                int posY = obsRule.next % City.GRID_LINE;
                if (posY > City.GRID_LINE - bHeight) {
                    posY -= City.GRID_LINE - bHeight;
                }
                //障碍物随机个数
                int num = Util.RandomInt (3, 5) * bWidth;
                // num is a piece count from Util.RandomInt(3, 5) times bWidth, and posX is drawn
                // so the run starts within GRID_COL_MAX - num.
                int posX = Util.RandomInt (0, City.GRID_COL_MAX - num);
                int begX = posX;
                while (begX < posX + num) {
                    stage.GetGridBuilding (begX, posY);
                    Obstacle obs = BSingleton<BuildingFactory>.I.GetBuildingObject (BuildingType.OBSTACLE) as Obstacle;
                    obs.SetBuildingData (obsRule.cfg);
                    // Inner pieces link on both sides and the end pieces link only inward, so the
                    // textures join into one bar. The last piece starts at posX + num - bWidth
                    // because num is a multiple of bWidth.
                    obs.SetLinkState (LinkDir.LEFT, begX != posX);
                    obs.SetLinkState (LinkDir.RIGHT, begX != posX + num - bWidth);
                    obs.ResetTextureWithLinkState ();
                    stage.AddBuildingToGrid (obs, begX, posY);
                    begX += bWidth;
                }
                // One run per rule per call: next moves on by a single gap even if it is still
                // below curLine.
                obsRule.next = RandSpecialNext (obsRule);
            }
        }
    }

    public void CreateGoldBuilding (Stage stage)
    {
        int curLine = (stage._stageId + 1) * City.GRID_LINE;
        int i = 0;
        SpecialBuildingRule goldLine;
        for (; i < _goldList.Count; i++) {
            goldLine = _goldList [i];
            if (CheckSpecialBuildAble (goldLine, curLine)) {
                // next advances only when a spot was found, so a full grid retries the same rule
                // on the next stage. The side limit is half of GRID_COL_MAX - GRID_COL.
                if (CreateBuilding (stage, goldLine.cfg, BuildingType.GOLD, (City.GRID_COL_MAX - City.GRID_COL) / 2)) {
                    goldLine.next = (RandSpecialNext (goldLine));
                }
            }
        }
    }

    public void CreateTraps (Stage stage)
    {
        int curLine = (stage._stageId + 1) * City.GRID_LINE;
        int i = 0;
        SpecialBuildingRule trap;
        for (; i < _traps.Count; i++) {
            trap = _traps [i];
            // Disabled rules keep their next untouched until they are enabled again.
            if (!trap.able) {
                continue;
            }
            if (CheckSpecialBuildAble (trap, curLine)) {
                if (CreateBuilding (stage, trap.cfg, (BuildingType)trap.cfg.type, (City.GRID_COL_MAX - City.GRID_COL) / 2)) {
                    if (trap.cfg.type == (int)BuildingType.ENERGY_GIANT) {
                        // The range is multiplied in place, so spacing compounds: [10, 20] with a
                        // factor of 1.5 becomes [15, 30], then [22, 45]. The scaled range already
                        // applies to the next computed below.
                        trap.range [0] = (int)(trap.range [0] * City.BUILDING_GIANT);
                        trap.range [1] = (int)(trap.range [1] * City.BUILDING_GIANT);
                    }
                    if (trap.cfg.type == (int)BuildingType.ENERGY_Z) {
                        trap.range [0] = (int)(trap.range [0] * City.BUILDING_Z);
                        trap.range [1] = (int)(trap.range [1] * City.BUILDING_Z);
                    }
                    trap.next = (RandSpecialNext (trap));
                }
            }
        }

    }

    /// <summary>
    /// The count comes from Util.RandomInt(limit[0], limit[1]), and entries are drawn with
    /// repetition. Failed placements are not retried, so fewer may appear, and an empty list places
    /// nothing.
    /// </summary>
    public void CreateBuildingWithRandList (Stage stage, List<TableBuild> list, int[] limit, BuildingType tp)
    {
        if (list.Count <= 0) {
            return;
        }
        int num = Util.RandomInt (limit [0], limit [1]);
        int randId = 0;
        for (int i = 0; i < num; i++) {
            randId = Util.RandomInt (0, list.Count);
            TableBuild build = list [randId];
            CreateBuilding (stage, build, tp);
        }
    }

    public bool CreateBuilding (Stage stage, TableBuild cfg, BuildingType tp, int limitSide = 0)
    {
        // area[0] is the width, and it is also the height when area has a single entry.
        int bWidth = cfg.area [0];
        int bHeight = bWidth;
        if (cfg.area.Length > 1) {
            bHeight = cfg.area [1];
        }
        // A random spot is taken from those where the footprint fits under limitSide; false means
        // no spot fit and nothing was placed.
        List<GridPos> freeList = stage._grids.GetFreeAbleList (bWidth, bHeight, limitSide);

        if (freeList.Count <= 0) {
            return false;
        }

        int rand = Util.RandomInt (0, freeList.Count);

        GridPos pos = freeList [rand];
        BuildingBase building = BSingleton<BuildingFactory>.I.GetBuildingObject (tp);
        building.SetBuildingData (cfg);
        stage.AddBuildingToGrid (building, pos.x, pos.y);
        return true;
    }

    /// <summary>
    /// The gap is clamped to at least 1, so next always grows; a rule whose cfg had no gap has
    /// range [0, 0] and steps by 1. A null rule returns 0.
    /// </summary>
    public int RandSpecialNext (SpecialBuildingRule spe)
    {
        int next = 0;
        if (spe != null) {
            int gap = Util.RandomInt (spe.range [0], spe.range [1]);
            if (gap <= 0) {
                gap = 1;
            }
            next = spe.next + gap;
        }
        return next;
    }

    public bool CheckSpecialBuildAble (SpecialBuildingRule spe, int curLine)
    {
        // Example: range [30, 40] draws 35; with GRID_LINE 20 the rule is not due on stage 0
        // (curLine 20) and is due from stage 1 (curLine 40).
        if (spe.next <= 0) { //起始
            spe.next = RandSpecialNext (spe);
        }
        if (curLine >= spe.next) {
            return true;
        }
        return false;
    }

}

/// <summary>
/// Spacing state for one special building row: range is the gap interval from cfg.gap, next is the
/// global line from which it may be placed, and able gates traps.
/// </summary>
public class SpecialBuildingRule
{
    public TableBuild cfg;
    public int[] range;
    public int next;
    public bool able;

    public SpecialBuildingRule ()
    {
        cfg = null;
        range = new int[2];
        next = 0;
        able = true;
    }

    public void SetData (TableBuild buildingCfg)
    {
        cfg = buildingCfg;
        next = 0;
        able = true;
        for (int i = 0; i < range.Length; i++) {
            range [i] = 0;
        }
        // A single gap value gives a fixed gap; no gap leaves range [0, 0].
        if (cfg != null && cfg.gap.Length > 0) {
            range [0] = cfg.gap [0];
            if (cfg.gap.Length > 1) {
                range [1] = cfg.gap [1];
            } else {
                range [1] = range [0];
            }
        }
    }
    /// <summary>
    /// Restores range from cfg without touching next or able, undoing the scaling CreateTraps
    /// applies.
    /// </summary>
    public void ResetRange ()
    {
        if (cfg != null && cfg.gap.Length > 0) {
            range [0] = cfg.gap [0];
            if (cfg.gap.Length > 1) {
                range [1] = cfg.gap [1];
            } else {
                range [1] = range [0];
            }
        }
    }
}
