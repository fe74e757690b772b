/*
 * Draws an obstacle whose sprite is scaled to the footprint width. Its picture suffix depends on
 * whether neighbours link on its left and right, as recorded through SetLinkState.
 */
using PelbeRio;
using UnityEngine;

public class Obstacle : BuildingBase
{
    public bool[] _link;

    public Obstacle()
        :base(BuildingType.OBSTACLE)
    {
        _link = new bool[4];
    }

    #region 初始化设置数据
    public override void ResetData()
    {
        base.ResetData();

        // Undoes the fit scale that UpdatePicture applied.
        _sp.transform.localScale = Vector3.one;
        for(int i = 0; i < _link.Length; i++)
        {
            _link[i] = false;
        }
    }

    public override void SetBuildingData(Table.TableBuild cfg)
    {
        base.SetBuildingData(cfg);

        _obj.name = "obstacle";
    }

    public override void UpdatePicture(string resName)
    {
        base.UpdatePicture(resName);
        if(_sp.sprite == null)
        {
            return;
        }

        Vector3 scale = Vector3.one;
        // Applies a uniform scale to fit the width; for example, _width 2 with a 4-unit texture
        // gives 0.5. The stored texture size shrinks with it, so positioning uses the drawn size.
        float ratio = _width / _texWidth;
        scale.x = ratio;
        scale.y = ratio;
        _sp.transform.localScale = scale;

        _texWidth *= ratio;
        _texHeight *= ratio;
    }

    #endregion

    #region 更新贴图
    public void SetLinkState(LinkDir dir, bool state)
    {
        _link[(int)dir] = state;
    }
    public void ResetTextureWithLinkState()
    {
        // Only LEFT and RIGHT matter. With neither side linked, the suffix stays empty and the
        // plain picture is used.
        string aniType = "";
        if(!_link[(int)LinkDir.LEFT] && _link[(int)LinkDir.RIGHT])
        {//左空 右带
            aniType = "_1";
        }
        else if(_link[(int)LinkDir.LEFT] && _link[(int)LinkDir.RIGHT])
        {//左右都带
            aniType = "_2";
        }
        else if(_link[(int)LinkDir.LEFT] && !_link[(int)LinkDir.RIGHT])
        {//左带 右空
            aniType = "_3";
        }
        string basePath = BattleMgr.I.GetCityPath();
        if(_cfg.iscommon == 1)
        {
            basePath = City.RES_CITY_COMMON;
        }
        _picName = basePath + _cfg.pic + aniType;
        UpdatePicture(_picName);
    }
    #endregion
}
