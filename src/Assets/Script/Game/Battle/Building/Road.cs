/*
 * Models a road tile that IsInPoly and IsInArea never hit and that is drawn at the fixed road
 * depth. RefreshLinkState works out which of the four sides connect to another road, including the
 * previous stage's top row for tiles on row 0. ResetTextureWithLinkState then picks a straight,
 * corner, T or cross picture and rotates the sprite to match. The sprite is fitted to the
 * footprint width.
 */
using PelbeRio;
using System.Collections.Generic;
using UnityEngine;
public class Road : BuildingBase
{
    public RoadDir _dir;
    public bool[] _link;
    public int _continueNum;

    public List<SpriteRenderer> _decorate;

    public Road()
        :base(BuildingType.ROAD)
    {
        _damageAble = false;
        _explodeAble = false;
        _link = new bool[4];
        _decorate = new List<SpriteRenderer>();
    }
    #region 初始化设置
    public override void ResetData()
    {
        base.ResetData();

        _continueNum = 0;
        _sp.transform.localScale = Vector3.one;
        // Clears the rotation that ResetTextureWithLinkState applies.
        _sp.transform.localEulerAngles = Vector3.zero;
        for(int i = 0; i < _link.Length; i++)
        {
            _link[i] = false;
        }
        for(int i = 0; i < _decorate.Count; i++)
        {
            // Decorations are only hidden, not removed, so the list keeps its renderers.
            _decorate[i].transform.gameObject.SetActive(false);
        }
    }
    public override bool IsRoad()
    {
        return true;
    }
    public override void SetBuildingData(Table.TableBuild cfg)
    {
        base.SetBuildingData(cfg);
        _obj.name = "road";
    }
    public override void UpdatePicture(string resName)
    {
        base.UpdatePicture(resName);

        Vector3 scale = Vector3.one;
        float ratio = _width / _texWidth;
        scale.x = ratio;
        scale.y = ratio;
        _sp.transform.localScale = scale;

        _texWidth *= ratio;
        _texHeight *= ratio;
    }
    public override void UpdateOrderInStage(int stageIdx)
    {
        Vector3 pos = _obj.transform.localPosition;
        // Roads ignore the stage index and use the same depth as GetRoadZOrder, one 0.01 step less
        // than the ground tiles.
        pos.z = (City.Z_MAX - (City.Z_GROUND + 2)) * 0.01f;
        _obj.transform.localPosition = pos;
    }
    #endregion

    #region 设置状态
    public void SetRoadDirection(RoadDir dir)
    {
        _dir = dir;
    }
    public void SetLinkState(LinkDir dir,bool state)
    {
        _link[(int)dir] = state;
    }
    public void RefreshLinkState(Stage stage,Stage preStage)
    {
        for (int i = 0; i < _link.Length; i++)
        {
            _link[i] = false;
        }

        // At the left map edge, a horizontal road counts as linked, as if it continued off the
        // map.
        if (_gridX == 0)
        {
            if (_dir == RoadDir.HORIZONTAL)
            {
                _link[(int)LinkDir.LEFT] = true;
            }
        }
        else
        {
            if (stage.GetGridRoad(_gridX - 1, _gridY) != null)
            {
                _link[(int)LinkDir.LEFT] = true;
            }
        }

        // The right edge is where the footprint's last column meets GRID_COL.
        if (_gridX == City.GRID_COL - _areaX)
        {
            if (_dir == RoadDir.HORIZONTAL)
            {
                _link[(int)LinkDir.RIGHT] = true;
            }
        }
        else
        {
            if (stage.GetGridRoad(_gridX + _areaX, _gridY) != null)
            {
                _link[(int)LinkDir.RIGHT] = true;
            }
        }

        if (_gridY == City.GRID_LINE - _areaY)
        {
            if (_dir == RoadDir.VERTICAL)
            {
                _link[(int)LinkDir.UP] = true;
            }
        }
        else
        {
            if (stage.GetGridRoad(_gridX, _gridY + _areaY) != null)
            {
                _link[(int)LinkDir.UP] = true;
            }
        }

        if (_gridY == 0)
        {
            // Row 0 looks at the top row of the previous stage. With no previous stage, the down
            // side stays unlinked.
            if (preStage != null)
            {
                if (preStage.GetGridRoad(_gridX, City.GRID_LINE - _areaY) != null)
                {
                    _link[(int)LinkDir.DOWM] = true;
                }
            }
        }
        else
        {
            if (stage.GetGridRoad(_gridX, _gridY - 1) != null)
            {
                _link[(int)LinkDir.DOWM] = true;
            }
        }
        ResetTextureWithLinkState();
    }
    #endregion
    public void ResetTextureWithLinkState()
    {
        int totalLink = 0;
        for (int i = 0; i < _link.Length; i++)
        {
            if(_link[i])
            {
                totalLink += 1;
            }
        }
        // A dead end at a side edge gets a link added on that side. Either way the count becomes
        // 2, so a lone link elsewhere falls through to the straight case.
        if(totalLink == 1)
        {//终点
            totalLink += 1;
            if (_gridX == 0)
            {
                _link[(int)LinkDir.LEFT] = true;
            }
            else if (_gridX == City.GRID_COL - _areaX)
            {
                _link[(int)LinkDir.RIGHT] = true;
            }
        }
        string aniType = "";
        int angle = 0;
        // For a T piece, the rotation is chosen by the unlinked side; for example, missing LEFT
        // gives 90 degrees.
        if(totalLink == 3)
        {
            aniType += "_1";
            if(_link[(int)LinkDir.UP] == false)
            {
                angle = 0;
            }
            else if(_link[(int)LinkDir.DOWM] == false)
            {
                angle = -180;
            }
            else if(_link[(int)LinkDir.LEFT] == false)
            {
                angle = 90;
            }
            else if(_link[(int)LinkDir.RIGHT] == false)
            {
                angle = -90;
            }
        }
        else if(totalLink == 4)
        {
            aniType += "_2";
        }
        else if(totalLink == 2)
        {
            // Corners use "_3", rotated according to which pair is linked. For example, a vertical
            // road at column 0 linked only UP gains LEFT above and becomes the LEFT-UP corner at
            // -90.
            if(_link[(int)LinkDir.LEFT] && _link[(int)LinkDir.DOWM])
            {
                angle = 0;
                aniType = "_3";
            }
            else if(_link[(int)LinkDir.LEFT] && _link[(int)LinkDir.UP])
            {
                angle = -90;
                aniType = "_3";
            }
            else if(_link[(int)LinkDir.RIGHT] && _link[(int)LinkDir.UP])
            {
                angle = -180;
                aniType = "_3";
            }
            else if(_link[(int)LinkDir.RIGHT] && _link[(int)LinkDir.DOWM])
            {
                angle = 90;
                aniType = "_3";
            }
            else
            {
                // Straight pieces, and tiles with no links, use the plain picture, turned -90 when
                // vertical.
                if(_dir == RoadDir.VERTICAL)
                {
                    angle = -90;
                }
                else
                {
                    angle = 0;
                }
            }
        }

        string basePath = BattleMgr.I.GetCityPath();
        if(_cfg.iscommon == 1)
        {
            basePath = City.RES_CITY_COMMON;
        }
        _picName = basePath + _cfg.pic + aniType;
        // The sprite is swapped directly, so the fit scale and texture size from the earlier
        // UpdatePicture remain.
        _sp.sprite = Utils.GetSpriteByName(_picName);

        Vector3 pos = Vector3.zero;
        pos.z = angle;
        // _sp shares _obj's transform, so this rotates the whole tile about z.
        _sp.transform.localEulerAngles = pos;

        Vector3 start = _obj.transform.localPosition;
        start.z = BuildingBase.GetRoadZOrder();
        _obj.transform.localPosition = start;
    }
}
