/*
 * Thunder paralysis: Start spawns a pooled Spine effect over the monster, and each Process call
 * advances a timer and keeps the effect following the monster. Once the time limit is reached,
 * Process asks the monster to remove the debuff, and Remove returns the effect to the pool.
 */
using PelbeRio;
using Newtonsoft.Json;
using Spine;
using Spine.Unity;
using UnityEngine;

public class DebuffPalsy : DebuffBase
{
    private float _passTime = 0;
    private Vector3 _offset = Vector3.zero;
    private SkeletonAnimation _spine;
    private readonly Monster _monster;
    private readonly string ANI_NAME = "animation";

    public DebuffPalsy() : base(WeatherType.THUNDER)
    {
        // The monster is fetched once here, so this debuff stays bound to the monster present at
        // construction.
        _monster = BattleMgr.I.GetMap().GetMonster();
    }

    public override void Start()
    {
        BLog.Log("开始麻痹特效！");
        _passTime = 0;
        GameObject go = SpineFactory.I.GetSpineObject(City.RES_DEBUFF_BILIBILI);
        _spine = go.GetComponent<SkeletonAnimation>();
        // 2021.6.11 为了防止魔王图片在石头的下面添加的
        _spine.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER + 2;
        _spine.state.SetAnimation(0, ANI_NAME, true);
        _spine.transform.localScale = _monster._skeleton.transform.localScale;
        _offset = Vector3.zero;
        // Half the monster's height lifts the effect to the monster's middle.
        _offset.y = _monster._height / 2f;
        AudioMgr.I.PlaySound(City.MUSIC_BUFF_PALSY);
    }

    public override void Remove()
    {
        if (_spine != null)
        {
            SpineFactory.I.RecoveryToPool(_spine.gameObject);
            _spine = null;
        }
    }

    public override void Process()
    {
        if (_passTime >= City.WEATHER_THUNDER_PALSY_LASTS)
        {
            _monster.RemoveDebuff();
        }
        else
        {
            _passTime += City.DELTA_TIME;
            if (_spine != null)
                _spine.transform.localPosition = _monster.transform.localPosition + _offset;
        }
    }
}
