/*
 * Speed-boost trap effect. Start derives a sprint speed from the battle controller's current
 * speed. Each Process tick advances a fixed DELTA_TIME and moves the monster through a ramp-up, a
 * hold and a ramp-down. Once SKILL_ACC_CONTINUED + SKILL_RETARD_TIME has passed, it stops and
 * writes the speed captured in Start back to the controller.
 */
using PelbeRio;
using Table;
using UnityEngine;

public class Accelerate: SkillEffectBase
{
    CityMap _map;
    Monster _monster;
    BattleCtrl _ctrl;
    float _curSpeed;
    float accTime;
    float slowTime;
    float diff;
    float speedUp;
    float speedDown;
    float sprint;
    float totalTime;

    public Accelerate():base(SkillType.TRAP_ACCELERATE)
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
        _ctrl = _map.GetBattleController();
        _curSpeed = _ctrl._curSpeed;
        // Example: speed 10, SKILL_FIXED_SPEED 5 and SKILL_ACC_RATE 0.5 give sprint 25, so diff is
        // 15, spread over the ramp-up and ramp-down times.
        sprint = _ctrl._curSpeed + City.SKILL_FIXED_SPEED + _ctrl._curSpeed * City.SKILL_ACC_RATE;
        accTime = 0;
        slowTime = 0;
        diff = sprint - _ctrl._curSpeed;
        speedUp = diff/City.SKILL_ACC_TIME; 
        speedDown = diff/City.SKILL_RETARD_TIME;
        CanChangeMonsterDir = true;
        totalTime = City.SKILL_ACC_CONTINUED + City.SKILL_RETARD_TIME;
    }
    void PlayAcc()
    {
        CanTickGameTime = true;
        float delta = City.DELTA_TIME;
        accTime += delta;
        if(accTime < totalTime)
        {
            float speed = 0;
            // SKILL_ACC_CONTINUED counts from the start, so the hold runs from SKILL_ACC_TIME up
            // to it; the ramp-up adds to the controller's live speed on each tick.
            if(accTime <= City.SKILL_ACC_TIME)
            {
                speed = _ctrl._curSpeed;
                speed += speedUp * accTime;
            }
            else if(accTime >City.SKILL_ACC_TIME && accTime <= City.SKILL_ACC_CONTINUED)
            {
                speed = sprint;
            }
            else if (accTime > City.SKILL_ACC_CONTINUED && accTime <= (City.SKILL_ACC_CONTINUED + City.SKILL_RETARD_TIME) )
            {
                // slowTime counts only this phase, so the ramp-down starts at sprint and ends near
                // the starting speed.
                slowTime += delta;
                speed = sprint;
                speed -= speedDown * slowTime;
            }
            
            _map.MoveMonster(speed);
            _map.ShowRushEffect(true);
        }
        else
        {
            StopAll();
        }
    }

    public override void Process()
    {
        base.Process();
        if(IsOver)
        {
            return;
        }
        PlayAcc();
    }


    public override void StopAll()
    {
        base.StopAll();
        // If Start never ran, the controller speed is left as it is.
        if(!Started)
        {
            return;
        }
        _ctrl._curSpeed = _curSpeed;
        AllOver();
    }



}
