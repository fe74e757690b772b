/*
 * Banana trap effect. Start saves the monster body's rotation, shows a pooled stun animation at
 * the monster's scale drawn above it, vibrates and plays a sound. Each Process tick spins the body
 * by SKILL_ROTATE_SPEED degrees and moves the monster at reduced speed until SKILL_ROTATE_TIME
 * passes. StopAll returns the animation to the pool, restores the rotation and sets the monster
 * running again.
 */
using PelbeRio;
using Table;
using UnityEngine;


public class BananaPeel:SkillEffectBase
{
    CityMap _map;
    Monster _monster;
    GameObject _body;
    SpriteRenderer _shaddow;
    BattleCtrl _ctrl;
    Vector3 _rotateAngle;
    Vector3 _preAngle;
    Vector3 _offset;
    Spine.Unity.SkeletonAnimation _spine;
    readonly string ANI_NAME = "buff_xuanyun";
    public BananaPeel():base(SkillType.TRAP_BANANA)
    {
        
    }

    public override void InitConfig(TableGene skillCfg)
    {
        base.InitConfig(skillCfg);
    }
    float _rotateNumber;
    float _rotateTime;

    public override void Start()
    {
        base.Start();
        // Game time is not ticked until the first Process sets CanTickGameTime.
        CanTickGameTime = false;
        CanChangeMonsterDir = true;
        _map = BattleMgr.I.GetMap();
        _monster = _map.GetMonster();
        _body = _monster._body;
        _ctrl = _map.GetBattleController();

        _preAngle = _body.transform.localEulerAngles;
        _rotateAngle = _body.transform.localEulerAngles;
        _rotateNumber = 0;
        _rotateTime = 0;
        GameObject go = SpineFactory.I.GetSpineObject(City.RES_EFFECT_BANANA);
        _spine = go.GetComponent<Spine.Unity.SkeletonAnimation>();
        _spine.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER + 2;
        _spine.state.SetAnimation(0, ANI_NAME, true);
        _spine.transform.localScale = _monster._skeleton.transform.localScale;

        _map.Vibrate();

        AudioMgr.I.PlaySound(City.MUSIC_TRAP_BANANA, false);

    }

    public override void Process()
    {
        base.Process();

        if(IsOver)
        {
            return;
        }
        CanTickGameTime = true;
        float delta = City.DELTA_TIME;
        _rotateTime += delta;
        if (_rotateTime <=City.SKILL_ROTATE_TIME )
        {
            _rotateNumber += City.SKILL_ROTATE_SPEED;
            // The angle is set from a running total that starts at 0; it is not added to the saved
            // angle.
            _rotateAngle.z = _rotateNumber;
            _body.transform.localEulerAngles = _rotateAngle;
            float speed =  Slower(_ctrl._curSpeed);
            _map.MoveMonster(speed);
            if (_spine != null)
            {
                // Keeps the stun animation on the monster as it moves.
                _spine.transform.localPosition = _monster.transform.localPosition;
            }
        }
        else
        {
            OnAnimationEnd();
        }
    }

    void OnAnimationEnd()
    {
        if(!IsOver)
        {
            StopAll();
            _monster.StartToRun(_monster._dir);
        }

    }

    /// <summary>
    /// A higher config value weakens the slowdown: SKILL_ROTATE_SLOWER 0.5 with value 25 gives rate
    /// 0.4, so speed 10 becomes 6.
    /// </summary>
    float Slower(float speed)
    {
        float rate = City.SKILL_ROTATE_SLOWER;
        if(SkillConfig != null)
        {
            rate /= 1 + ((float)SkillConfig.value) / 100;
        }
        return speed* (1 - rate);
    }

    /// <summary>
    /// Always reports success after stopping.
    /// </summary>
    public override bool ForceStop()
    {
        StopAll();
        return true;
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

        _body.transform.localEulerAngles = _preAngle;
        _monster.StartToRun(_monster._dir);
        AllOver();
    }


}
