/*
 * Collects scene-wide visual effects: a time-of-day colour LUT on the main camera, a screen
 * shockwave, layer switching for a guide mask, a render-to-texture soaking effect and pooled gold
 * coins. Coins move between an idle queue filled by InitGoldList, the active list that Update
 * ticks, and a removal list that RemoveGold fills and Update drains back into the queue after
 * ticking. Init creates these collections, so it has to run before InitGoldList, Fly or Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelbeRio;
using DG.Tweening;

public class EffectManager : BSingleton<EffectManager>
{
    /// <summary>
    /// Degrees-to-radians factor, about pi/180, used to turn Fly's random whole-degree angle into
    /// radians.
    /// </summary>
    private readonly float PI_PER = .0174533f;

    private Queue<GoldEffect> _pool;

    private List<GoldEffect> activeGoldList;
    private List<GoldEffect> removeList;

    private GameObject cameraGo = null;
    private GameObject showSprite = null;

    /// <summary>
    /// Each named time sets the frame rate to 60, in place of the 30 set by MainLoop. NONE and DAY
    /// disable the AmplifyColorEffect and clear its LUT, while EVENING and NIGHT load their LUT
    /// from Resources and enable it. Any other value changes nothing.
    /// </summary>
    public void SetEffectLutWeather(CityTimeType time)
    {
        switch (time)
        {
            default:
                break;
            case CityTimeType.NONE:
            case CityTimeType.DAY:
                Camera.main.gameObject.GetComponent<AmplifyColorEffect>().enabled = false;
                Camera.main.gameObject.GetComponent<AmplifyColorEffect>().LutTexture = null;
                Application.targetFrameRate = 60;
                break;
            case CityTimeType.EVENING:
                var eveLut = Resources.Load<Texture2D>("Texture/lut/lut_noon0");
                Camera.main.gameObject.GetComponent<AmplifyColorEffect>().enabled = true;
                Camera.main.gameObject.GetComponent<AmplifyColorEffect>().LutTexture = eveLut;
                Application.targetFrameRate = 60;
                break;
            case CityTimeType.NIGHT:
                var nightLut = Resources.Load<Texture2D>("Texture/lut/lut_night0");
                Camera.main.gameObject.GetComponent<AmplifyColorEffect>().enabled = true;
                Camera.main.gameObject.GetComponent<AmplifyColorEffect>().LutTexture = nightLut;
                Application.targetFrameRate = 60;
                break;
        }
    }

    public void PlayShock(Vector3 pos, float time, float radius)
    {
        // Shockwave takes normalised 0-1 screen coordinates. For example, a point at pixel (540,
        // 960) on a 1080x1920 screen becomes (0.5, 0.5).
        var screenPos = Camera.main.WorldToScreenPoint(pos);
        var x = screenPos.x / Screen.width;
        var y = screenPos.y / Screen.height;
        CameraPlay.Shockwave(x, y, time, 3, radius);
    }

    //添加遮罩层
    public void ChangeLayerToGuide(GameObject go)
    {
        // GetComponentsInChildren includes the root but skips inactive children, so children
        // activated later keep their old layer.
        Transform[] ts = go.transform.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            t.gameObject.layer = 9;
        }
    }

    // 取消遮罩层
    public void ChangeLayerToDefault(GameObject go)
    {
        Transform[] ts = go.transform.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            t.gameObject.layer = 0;
        }
    }

    public void AddEffectSoaking(GameObject go)
    {
        if (cameraGo == null)
        {
            var cameraPrefab = Resources.Load<GameObject>("Prefabs/RtCamera");
            cameraGo = GameObject.Instantiate(cameraPrefab);
        }
        var camera = cameraGo.GetComponent<Camera>();
        var effectCpt = cameraGo.GetComponent<EffectRenderToTexture>();
        effectCpt.RenderStart();

        Transform[] ts = go.transform.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            t.gameObject.layer = 8;
        }
        camera.orthographicSize = 2.56f;

        if (showSprite == null)
        {
            var showPrefab = Resources.Load<GameObject>("Prefabs/ShowSprite");
            showSprite = GameObject.Instantiate(showPrefab);
        }
        showSprite.SetActive(true);
        effectCpt.sr = showSprite.GetComponent<SpriteRenderer>();
        effectCpt.target = go;
    }

    // 取消
    public void RemoveEffectSoaking(GameObject go)
    {
        // Puts the hierarchy back on layer 0, Unity's Default layer, and stops rendering. The
        // camera and sprite are kept for the next AddEffectSoaking.
        Transform[] ts = go.transform.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            t.gameObject.layer = 0;
        }
        if (cameraGo != null)
        {
            cameraGo.GetComponent<EffectRenderToTexture>().RenderStop();
        }
        if (showSprite != null)
        {
            showSprite.SetActive(false);
        }
    }

    protected override void Init()
    {
        _pool = new Queue<GoldEffect>();
        activeGoldList = new List<GoldEffect>();
        removeList = new List<GoldEffect>();
    }

    public void InitGoldList(int count = 30)
    {
        for (int i = 0; i < count; i++)
        {
            _pool.Enqueue(new GoldEffect(0, 0));
        }
    }

    public void Fly(Vector2 from, Vector2 to)
    {
        AudioMgr.I.PlaySound(City.MUSIC_UI_GET_GOLD);
        double cosn, sinn;
        Vector2 mid = new Vector2();
        // Coins start a quarter of the way from from to to. For example, from (0,0) to (400,0)
        // gives a start point of (100,0).
        mid.x = (3 * from.x + to.x) * .25f;
        mid.y = (3 * from.y + to.y) * .25f;
        for (int i = 0; i < 20; i++)
        {
            float randomradians = (Util.RandomInt(0, 360)) * PI_PER;
            cosn = Math.Cos(randomradians);
            sinn = Math.Sin(randomradians);
            // Each of the 20 coins gets a control point 150 to 200 units from the start point in a
            // random direction, which is handed to fly along with the target.
            int randomLength = Util.RandomInt(150, 200);
            var cp3 = mid.x + cosn * randomLength;
            var cp4 = mid.y + sinn * randomLength;
            GoldEffect goldImg = GetGoldEffect();
            goldImg.SetPosition(mid.x, mid.y);
            goldImg.fly((float)cp3, (float)(cp4), to.x, to.y);
            activeGoldList.Add(goldImg);
        }
    }

    private GoldEffect GetGoldEffect()
    {
        // An empty pool is extended with a new coin instead of failing, and ReturnGold later grows
        // the queue with it.
        if (_pool.Count > 0)
        {
            return _pool.Dequeue();
        }
        //extend
        return new GoldEffect(0, 0);
    }

    public void RemoveGold(GoldEffect obj)
    {
        // Removal waits until the end of Update, so activeGoldList is never changed while Update
        // is iterating over it.
        removeList.Add(obj);
    }

    public void ReturnGold(GoldEffect obj)
    {
        _pool.Enqueue(obj);
    }

    public void Update(float dt)
    {
        if (activeGoldList.Count > 0)
        {
            foreach (var o in activeGoldList)
            {
                o.Update(dt);
            }
        }

        if (removeList.Count > 0)
        {
            foreach (var o in removeList)
            {
                activeGoldList.Remove(o);
                ReturnGold(o);
            }
            removeList.Clear();
        }
    }
}
