/*
 * Makes the monster zigzag between the two horizontal edges. Start stops it, and PlayRush builds
 * one sequence of dashes, each climbing by half its horizontal distance. After each dash,
 * OneRushOver flips the facing. At the end, OnRushOver resumes running in the last direction and
 * ends the skill. Process reports each frame's movement to the map and leaves a ghost trail.
 */
using System;
using UnityEngine;
using DG.Tweening;
using PelbeRio;

//Z突进
//向左或者向右突进

public class ZRush:SkillEffectBase
{
    private CityMap _map;
    private Monster _monster;
    //上一次奔跑的方向  
    private int _preDir;
    private Vector3 _prePos;

    private Sequence _ani;

    public ZRush() : base(SkillType.Z_RUSH){
    }

	public override void InitConfig(Table.TableGene skillCfg)
	{
		base.InitConfig(skillCfg);     
	}

    public override  void Start() {
		base.Start();

        _map = BattleMgr.I.GetMap();
        _monster = _map.GetMonster();
        _preDir = _monster._dir;
        //怪兽停止
        _monster.StopAnimation();
        PlayRush();
    }

    public override void Process() {        
		base.Process ();
		if (IsOver) {
			return;
		}
        //跟踪怪兽是否在移动  
        var pos = _monster.transform.localPosition;
        // _prePos keeps the previous frame's position, so the map gets this frame's step.
        _map.OnMonsterMove(_prePos, pos,true);
        _prePos = pos;
        //播放尾巴特效  
        GameEffectFactory.I.PlayEffect(GameEffectType.GHOST
          , pos.x, pos.y + _monster._areaY * City.GRID_SIZE * 0.01f / 2,1,_preDir * -1);
    }

    public void PlayRush() {      
        _prePos = _monster.transform.localPosition;
        _preDir = _monster._dir;
        _ani = DOTween.Sequence();
        Vector3 endPos;
        float height;
        float rushTime;
        int dir = _preDir;
        Vector3 startPos = _monster.transform.localPosition;
        Vector3 currentPos = _monster.transform.localPosition;
        // value 2 gives 3 dashes: the first eases in and the last eases out, both taking double
        // time, while middle dashes are linear.
        int rushCount = SkillConfig.value+1;
        for (var i = 0; i < rushCount; i++) {           
            if (dir > 0) {
                currentPos.x = _monster._edge;
            }
            else {
                currentPos.x = -_monster._edge;
            }
            // Climb equals half the horizontal span, e.g. edge 3 starting at x 0: the first dash
            // climbs 1.5, the next (3 to -3) climbs 3.
            height = Math.Abs(currentPos.x-startPos.x) / 2;
            currentPos.y += height;
            // Duration scales with height, so wider dashes take longer.
            rushTime = (0.6f * height) / (City.GRID_COL_MAX * City.GRID_SIZE * 0.01f);
            if (i == 0) {
                _ani.Append(DOTween.To(() => _monster.transform.localPosition, p => _monster.transform.localPosition = p, currentPos,
                  rushTime * 2).SetEase(Ease.InExpo));
            }else if (i == (rushCount-1)){
                _ani.Append(DOTween.To(() => _monster.transform.localPosition, p => _monster.transform.localPosition = p, currentPos,
                  rushTime * 2).SetEase(Ease.OutExpo));
            }
            else {
                _ani.Append(DOTween.To(() => _monster.transform.localPosition, p => _monster.transform.localPosition = p, currentPos,
                  rushTime).SetEase(Ease.Linear));
            }

            _ani.AppendCallback(OneRushOver);
            dir *= -1;
            startPos = currentPos;
        }
        
        _ani.AppendCallback(OnRushOver);
    }

    public void OneRushOver() {
        //反向朝向
        _preDir *= -1;  
        _monster.SetMonsterDirection(_preDir);
    }

	public void OnRushOver() {
        _ani = null;
		if (!IsOver) {
            _monster.StartToRun (_preDir);
			AllOver ();
		}
	}

	public override  void StopAll()
	{
		base.StopAll();
		if (!this.Started) return; 

		if (_ani != null) {
			_ani.Kill();
			_ani = null;

            // The sequence was cut short, so OnRushOver never ran; running is resumed here
            // instead.
            _monster.StartToRun (_preDir);
		}

        this.AllOver();
	}
}
