/*
 * Bomb-hit effect. The monster's animation stops and each Process tick pushes it down by
 * BOMB_HITTING_SPEED, squashing its height over the first BOMB_SCALE_FRAME ticks under a pooled
 * smoke animation. Once the pushed distance passes the target, OnHitOver restores the scale, sets
 * the monster running, dispatches BOMB_HIT_END and stops. StopAll returns the smoke to the pool
 * and restores the scale.
 */
using PelbeRio;
using Table;
using UnityEngine;

public class BarbetteBomb : SkillEffectBase
{
    CityMap _map;
    Monster _monster;
    Spine.Unity.SkeletonAnimation _spine;
    float _totalDistance;
    float _destDistance;
    int _leftScaleFrames;
    float _deltaScale;
    Vector3 _originScale;

    public BarbetteBomb() : base(SkillType.TRAP_BARBETTE)
    {

    }
    public override void InitConfig(TableGene skillCfg)
    {
        base.InitConfig(skillCfg);
    }
    
    public override void Start()
    {
        base.Start();
        _map = BattleMgr.I.GetMap();
        _monster = _map.GetMonster();
        _monster.StopAnimation();

        _totalDistance = 0;
        _destDistance = City.BOMB_HIT_DISTANCE;
        if(SkillConfig != null)
        {
            // A higher config value shortens the push: BOMB_HIT_DISTANCE 100 with value 25 gives
            // 80.
            _destDistance *= 1 / (1  + ((float)SkillConfig.value) / 100);
        }
        _leftScaleFrames = City.BOMB_SCALE_FRAME;
        _deltaScale = City.BOMB_SCALE / City.BOMB_SCALE_FRAME;
        _originScale = _monster.transform.localScale;

        GameObject go = SpineFactory.I.GetSpineObject(City.RES_EFFECT_SMOKE);
        _spine = go.GetComponent<Spine.Unity.SkeletonAnimation>();
        _spine.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER + 2;
        _spine.state.SetAnimation(0, "animation", true);
        _map.Vibrate();
        AudioMgr.I.PlaySound(City.MUSIC_BOMB_HIT, false);

    }

    public override void Process()
    {
        base.Process();
        if (IsOver)
        {
            return;
        }
        float speed = City.BOMB_HITTING_SPEED;
        CanTickGameTime = true;

        if (_leftScaleFrames > 0)
        {
            _leftScaleFrames--;
            Vector3 scale = _monster.transform.localScale;
            scale.y -= _deltaScale;
            _monster.transform.localScale = scale;
            // Squash ticks subtract the lost height from the step. If that makes the step
            // negative, the tick moves nothing and adds no distance.
            speed -= _deltaScale * _monster._height;
        }
        if (speed < 0)
        {
            return;
        }
        _totalDistance += speed;
        // The tick that passes the target ends the effect without moving the monster.
        if(_totalDistance > _destDistance)
        {
            OnHitOver();
            return;
        }
        Vector3 old = _monster.transform.localPosition;
        Vector3 pos = _monster.transform.localPosition;
        pos.y -= speed;
        _monster.transform.localPosition = pos;
        if(_spine != null)
        {
            _spine.transform.localPosition = _monster.transform.localPosition;
        }
        // Reports the move to the map with the old and new positions.
        _map.OnMonsterMove(old, pos);
    }

    public void OnHitOver()
    {
        // Guarded so calls after the effect has ended do nothing.
        if(!IsOver)
        {
            _monster.transform.localScale = _originScale;
            _monster.StartToRun(_monster._dir);
            BEventMgr.I.dispatchEvent(GameEvent.BOMB_HIT_END);
            StopAll();
            AllOver();
        }

    }

    public override void StopAll()
    {
        base.StopAll();
        if(!Started)
        {
            return;
        }
        if(_spine != null)
        {
            SpineFactory.I.RecoveryToPool(_spine.gameObject);
            _spine = null;
        }
        _monster.transform.localScale = _originScale;
        AllOver();
    }
}
