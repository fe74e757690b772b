/*
 * Keeps a fixed pool of Stage bands stacked upward and recycles them as the camera climbs. When
 * the lowest band falls more than two band heights below the view, it moves above the highest, is
 * regenerated with the next id and is linked to the former top band. _stages stays ordered bottom
 * to top with rising ids, which the sorting orders and the damage range checks depend on. The
 * class also converts between map, stage and grid coordinates: map x is centred on zero, and stage
 * coordinates start at the bottom-left of the first band.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeRio;

public class StageRoot : MonoBehaviour
{
    public int _identityId;
    public float _stageWidth;
    public float _stageHeight;
    public float _stageStartY;
    public StageRule _rule;
    public List<Stage> _stages;
    
    public void InitComponent()
    {
        // Runs once; a non-null _stages marks the pool as built.
        if (_stages != null)
        {
            return;
        }
        _rule = new StageRule();
        _stageWidth = City.GRID_SIZE * City.GRID_COL_MAX * 0.01f;
        _stageHeight = City.GRID_SIZE * City.GRID_LINE * 0.01f;
        float screenHeight = Camera.main.orthographicSize * 2;
        float stageStartY = (float)City.GROUND_START_HEIGHT * 1 / GameCfg.SCREEN_HEIGHT;
        // The first band's bottom sits one band height below the ground start line, and that line
        // lies GROUND_START_HEIGHT/SCREEN_HEIGHT of the view above its bottom.
        _stageStartY = -screenHeight / 2 + screenHeight * stageStartY - _stageHeight;
        
        // Builds three times as many bands as fill one screen height, leaving room to recycle
        // below and generate above.
        int num = Mathf.CeilToInt(screenHeight / _stageHeight) * 3;
        _stages = new List<Stage>();
        for (int i = 0; i < num; i++)
        {
            Stage stage = new Stage();
            stage._obj.transform.parent = transform;
            stage._obj.name = "stage" + i;
            _stages.Add(stage);
        }
    }

    public void ResetData()
    {
        _identityId = 0;
        _rule.ResetData();
        Vector3 pos = Vector3.zero;
        pos.x = -_stageWidth / 2;
        pos.y = _stageStartY;
        for (int i = 0; i < _stages.Count; i++)
        {
            _stages[i]._obj.transform.localPosition = pos;
            // The first band has no predecessor, so its roads are laid with no links from below.
            _stages[i].CreateBuildingData(_identityId, _rule, i == 0 ? null : _stages[i - 1]);
            // Lower bands get larger sorting indexes: with 6 bands the bottom gets 6 and the top
            // gets 1.
            _stages[i].OrderBuildings(_stages.Count - i);
            pos.y += _stageHeight;
            _identityId++;
        }
    }

    public void Process()
    {
    }

    public void ResetTexture(Table.TableMap cityCfg)
    {
        _rule.Change(cityCfg);
        ResetData();
    }

    public void ResetStageSortingOrder()
    {
        for (int i = 0; i < _stages.Count; i++)
        {
            _stages[i].OrderBuildings(_stages.Count - i);
        }
    }

    public void CircleStages()
    {
        if (_stages == null || _stages.Count <= 0)
        {
            return;
        }

        Vector3 pos = Camera.main.transform.position;
        float height = Camera.main.orthographicSize;
        // The threshold is the view's bottom edge minus two band heights.
        float limit = pos.y - height - _stageHeight * 2;
        Stage stage = _stages[0];
        while (stage._obj.transform.localPosition.y < limit)
        {
            pos = stage._obj.transform.localPosition;
            // Moving up by Count band heights places the band directly above the current top one,
            // because the bands are contiguous.
            pos.y += _stageHeight * _stages.Count;
            stage._obj.transform.localPosition = pos;
            stage.CreateBuildingData(_identityId, _rule, _stages[_stages.Count - 1]);
            _stages.Remove(stage);
            // Moving it to the end keeps the list ordered bottom to top before the sorting orders
            // are recomputed.
            _stages.Add(stage);
            ResetStageSortingOrder();
            _identityId++;
            stage = _stages[0];
        }
    }

    public Stage GetStageById(int stageId)
    {
        for (int i = 0; i < _stages.Count; i++)
        {
            if (_stages[i]._stageId == stageId)
            {
                return _stages[i];
            }
        }
        return null;
    }

    public Vector3 ChangeMapPosToStagePos(Vector3 pos)
    {
        Vector3 ret = Vector3.zero;
        ret.z = pos.z;
        ret.x = pos.x + _stageWidth / 2;
        ret.y = pos.y - _stageStartY;
        return ret;
    }

    public Vector3 ChangeGridPosToMapPos(int stageId, int gridX, int gridY)
    {
        float size = City.GRID_SIZE * 0.01f;
        Vector3 ret = Vector3.zero;
        // x is centred, so column 0 starts at minus half the grid width.
        ret.x = gridX * size - size * City.GRID_COL_MAX / 2f;
        ret.y = _stageHeight * stageId + _stageStartY + gridY * size;
        return ret;
    }

    public int GetStageIdFromMapPosY(float y)
    {
        return GetStageIdFromStagePos(0, y - _stageStartY);
    }

    public int GetStageIdFromStagePos(float x, float y)
    {
        // Points below the first band return -1. Otherwise rows are floored and grouped by
        // GRID_LINE; for example, row 25 with 10 rows per band is band 2.
        if (y < 0)
        {
            return -1;
        }
        float size = City.GRID_SIZE * 0.01f;
        int lineNum = Mathf.FloorToInt(y / size);
        return Mathf.FloorToInt((float)lineNum / City.GRID_LINE);
    }

    public void DamageStageInPoly(int stageId, int monsterWidth, int monsterHeight, Vector2[] poly)
    {
        // Ids outside the pooled range are ignored; this check depends on the list being ordered
        // by id.
        if (stageId < _stages[0]._stageId || stageId > _stages[_stages.Count - 1]._stageId)
        {
            return;
        }
        foreach (Stage stage in _stages)
        {
            if (stage._stageId == stageId)
            {
                stage.DamageBuildingInPoly(monsterWidth, monsterHeight, poly);
                break;
            }
        }
    }

    public void DamageStageInArea(int stageId, Vector3 p1, Vector3 p2)
    {
        if (stageId < _stages[0]._stageId || stageId > _stages[_stages.Count - 1]._stageId)
        {
            return;
        }
        foreach (Stage stage in _stages)
        {
            if (stage._stageId == stageId)
            {
                stage.DamageBuildingInArea(p1, p2);
                break;
            }
        }
    }

    public Stage GetLatestStage()
    {
        return _stages[_stages.Count - 1];
    }
}
