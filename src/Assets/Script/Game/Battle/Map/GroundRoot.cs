/*
 * Builds and scrolls the battle background: one grass strip whose top edge sits at a start height
 * derived from the camera, with a column of repeated ground tiles stacked above it. InitComponent
 * must run first. ResetTexture then loads both pictures, takes their heights and lays the tiles
 * out. CircleGrounds moves tiles from one end of the column to the other as the camera scrolls,
 * keeping _grounds ordered from bottom to top.
 */
using PelbeRio;
using UnityEngine;

public class GroundRoot : MonoBehaviour
{
    public GameObject _grass;
    public GameObject[] _grounds;
    public float _grassHeight;
    public float _groundHeight;
    public float _groundStartY;

    #region 初始化
    public void InitComponent()
    {
        // The grass object doubles as the already-initialised marker, so later calls do nothing.
        if(_grass != null)
        {
            return;
        }
        _grass = new GameObject();
        _grass.name = "grass";
        _grass.transform.parent = transform;
        _grass.AddComponent<SpriteRenderer>();
        Vector3 pos = _grass.transform.localPosition;
        // Grass gets a z one 0.01 step larger than the ground tiles, which are in turn one step
        // larger than roads.
        pos.z = (City.Z_MAX - City.Z_GROUND) * 0.01f;
        _grass.transform.localPosition = pos;

        _grounds = new GameObject[City.GROUND_NUM];
        {
            for(int i = 0; i < _grounds.Length; i++)
            {
                _grounds[i] = new GameObject();
                _grounds[i].name = "ground" + i;
                _grounds[i].transform.parent = transform;
                _grounds[i].AddComponent<SpriteRenderer>();

                pos =  _grounds[i].transform.localPosition;
                pos.z = (City.Z_MAX - (City.Z_GROUND + 1)) * 0.01f;
                 _grounds[i].transform.localPosition = pos;
            }
        }

        float camHeight = Camera.main.orthographicSize * 2;
        float groundStartYRatio = City.GROUND_START_HEIGHT * 1.0f / GameCfg.SCREEN_HEIGHT;
        // The start height is the bottom of the view plus the fraction GROUND_START_HEIGHT /
        // SCREEN_HEIGHT of its height. For example, orthographic size 5 and fraction 0.2 give -5 +
        // 2 = -3.
        _groundStartY = - camHeight / 2 + (camHeight * groundStartYRatio);
    }
    public void ResetData()
    {
        ResetPosition();
    }
    public void Process()
    {

    }
    #endregion

    #region 资源更改
    public void ResetTexture(Table.TableMap cityCfg)
    {
        string basePath = BattleMgr.I.GetCityPath();
        SpriteRenderer sp = _grass.GetComponent<SpriteRenderer>();
        sp.sprite = Utils.GetSpriteByName(basePath + "ground_1");
        _grassHeight = (sp.sprite.texture.height * 0.01f);
        for(int i = 0; i < _grounds.Length; i++)
        {
            sp =  _grounds[i].GetComponent<SpriteRenderer>();
            sp.sprite = Utils.GetSpriteByName(basePath + "ground_2");
            _groundHeight = (sp.sprite.texture.height * 0.01f);
        }

        ResetPosition();
    }
    public void ResetPosition()
    {
        Vector3 pos;
        pos = _grass.transform.localPosition;
        pos.y = _groundStartY - _grassHeight / 2;
        _grass.transform.localPosition = pos;
        float start = _groundStartY;
        for(int i = 0; i < _grounds.Length; i++)
        {
            pos = _grounds[i].transform.localPosition;
            // Tiles stack upward from the start height; for example, start -3 and height 4 put
            // their centres at -1, 3 and 7.
            pos.y = start + _groundHeight / 2;
            _grounds[i].transform.localPosition = pos;
            start = start + _groundHeight;
        }
    }
    #endregion

    #region 地面循环
    /// <summary>
    /// 轮换地面
    /// </summary>
    public void CircleGrounds(bool isScrollToUp)
    {
        if (_grounds == null || _grounds.Length == 0)
        {
            return;
        }

        Vector3 camPos = Camera.main.transform.position;
        float halfHeight = Camera.main.orthographicSize;
        // The camera's view is widened by 1.5 tile heights on each side before a tile counts as
        // off screen.
        float gmax = camPos.y + halfHeight + _groundHeight * 1.5f;
        float gmin = camPos.y - halfHeight - _groundHeight * 1.5f;

        if(isScrollToUp)
        {//往上滚动
            // Each pass lifts the bottom tile by the full column height to the top and shifts the
            // array, repeating until the bottom tile is back inside the range.
            while (_grounds[0].transform.localPosition.y < gmin)
            {
                GameObject last = _grounds[0];
                camPos = last.transform.localPosition;
                camPos.y += _groundHeight * _grounds.Length;
                last.transform.localPosition = camPos;
                for (int i = 0; i < _grounds.Length - 1; i++)
                {
                    _grounds[i] = _grounds[i + 1];
                }
                _grounds[_grounds.Length - 1] = last;
            }
        }
        else
        {//往下滚动
            // Moves at most one tile per call, and never below the start height.
            GameObject last = _grounds[_grounds.Length - 1];
            camPos = last.transform.localPosition;
            camPos.y -= _groundHeight * _grounds.Length;
            if(camPos.y < _groundStartY)
            {//不能滚动到出生点以下
                return;
            }
            if (last.transform.localPosition.y > gmax)
            {
                last.transform.localPosition = camPos;
                for (int i = _grounds.Length - 1; i > 0; i--)
                {
                    _grounds[i] = _grounds[i - 1];
                }
                _grounds[0] = last;
            }
        }
    }
    #endregion

    
}
