/*
 * Rain soaking debuff: Start attaches a soaking effect to the current monster and plays a sound,
 * and Remove detaches it.
 */
using PelbeRio;
using Newtonsoft.Json;
using UnityEngine;

public class DebuffSoaking : DebuffBase
{
    public DebuffSoaking() : base(WeatherType.RAIN)
    {
        
    }

    public override void Start()
    {
        Monster monster = BattleMgr.I.GetMap().GetMonster();
        EffectManager.I.AddEffectSoaking(monster.gameObject);
        AudioMgr.I.PlaySound(City.MUSIC_BUFF_SOAKING);
        BLog.Log("开始浸水特效！");
    }

    public override void Remove()
    {
        // The monster is looked up again, so removal targets whichever monster the map holds now.
        Monster monster = BattleMgr.I.GetMap().GetMonster();
        EffectManager.I.RemoveEffectSoaking(monster.gameObject);
    }

    public override void Process()
    {

    }
}
