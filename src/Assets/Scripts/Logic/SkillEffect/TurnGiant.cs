/*
 * Temporarily turns the monster into a giant. Start records its scale and footprint, stops it, and
 * builds a tween sequence that grows it in steps. Partway through, OnTurnGiantOver widens the map
 * edge and the camera, and StartToRun then enlarges the footprint, resumes running and attaches a
 * looping smoke animation. Process acts only in this giant phase; it counts the duration down and
 * then calls TurnBack, which restores map and camera and shrinks the monster. AllOver puts back
 * the recorded values, and StopAll jumps straight there.
 */
using UnityEngine;
using DG.Tweening;
using PelbeRio;

//巨大化，巨大化之后视图放大，碰撞也放大
public class TurnGiant : SkillEffectBase
{
	private CityMap _map;
	private CameraCtrl _camera;
	private Monster _monster;
	private StageRoot _stage;
	private BattleCtrl _controller;

	/// <summary>
	/// Gates Process: it is set only by StartToRun and cleared by TurnBack and AllOver, so movement
	/// and the countdown run only while giant.
	/// </summary>
	private bool _startRunning;
	private float _leftTime;

	//记录原始值
	private int _originAreaX;
	private int _originAreaY;
	private Vector3 _originScale;

	//在服务器可能需要传入该参数
	private int _destCol;
	/// <summary>
	/// Footprint grows by the skill level on each axis, e.g. 2x2 at level 1 becomes 3x3; the column
	/// count grows by twice SkillConfig.value.
	/// </summary>
	private int _destAreaX;
	private int _destAreaY;
	private int _turningTimes;
	private float _effectNum;

	private Sequence _ani;

	private Spine.Unity.SkeletonAnimation _spine;
	private readonly string ANI_NAME = "animation";

	public TurnGiant():base(SkillType.GIANT)
	{
		
	}

	public override void InitConfig(Table.TableGene skillCfg)
	{
		base.InitConfig(skillCfg);    
        _startRunning = false;
	}

	public override void Process ()
	{
		if (IsOver || !_startRunning) {
			return;
		}

		if (_spine != null) {
			_spine.transform.localPosition = _monster.transform.localPosition;
		}

		_map.MoveMonster(_controller._curSpeed,0.5f,true);

		// TurnBack clears _startRunning, so it fires only once.
		_leftTime -= City.DELTA_TIME;
		if (_leftTime < 0) {
			TurnBack ();
		}
	}

	public override  void Start() {
		
		base.Start();
        _startRunning = false;
		// Blocked during the grow animation and re-enabled in StartToRun.
		CanTickGameTime = false;
		CanChangeMonsterDir = false;
		_leftTime = City.SKILL_GIANT_LASTS;

		_map = BattleMgr.I.GetMap ();
		_camera = BattleMgr.I.GetCamera ();
		_monster = _map.GetMonster ();
		_stage = _map.GetStageRoot ();
		_controller = _map.GetBattleController ();

		_turningTimes = SkillConfig.level;
		_effectNum = SkillConfig.effect;

		// Snapshot taken before any change, so AllOver can restore exact values.
		_originScale = _monster.transform.localScale;		
		_originAreaX =  _monster._areaX;
		_originAreaY = _monster._areaY;
		_destCol = City.GRID_COL + SkillConfig.value * 2;	
		_destAreaX = _originAreaX + SkillConfig.level;
		_destAreaY = _originAreaY + SkillConfig.level;

		_monster.StopAnimation ();
		PlayGiantAnimation ();
	}	


	public void PlayGiantAnimation() {	
		Vector3 pos = _monster.transform.localPosition;
		// Lifts the cloud by half the footprint height so it sits on the body rather than at its
		// base.
		pos.y += _monster._areaY * City.GRID_SIZE * 0.01f / 2;

		GameEffectFactory.I.PlayCloudEffect (pos.x, pos.y);

		Vector3 destScale = _originScale;
		_ani = DOTween.Sequence ();
		for (var i = 0; i < City.SKILL_GIANT_MONSTER_BIG_NUM; i++) {
			// Spreads the growth evenly over the steps, e.g. effect 2 over 4 steps adds 0.25 per
			// step, taking x and y from 1 to 2; z is untouched.
			var percent = (_effectNum-1) / City.SKILL_GIANT_MONSTER_BIG_NUM;
			destScale.x += percent;
			destScale.y += percent;
			_ani.Append (DOTween.To (() => _monster.transform.localScale, p => _monster.transform.localScale = p, destScale,
				           City.SKILL_GIANT_MONSTER_SCALE_TIME).SetEase (Ease.OutBack));                  
		}

		_ani.AppendCallback (OnTurnGiantOver);
		// The scale already equals destScale, so this tween only waits for the camera transition
		// before StartToRun.
		_ani.Append (DOTween.To(() => _monster.transform.localScale,p => _monster.transform.localScale = p,destScale
			,City.SKILL_GIANT_CAMERA_TIME));		
		_ani.AppendCallback (StartToRun);
	}

	public void OnTurnGiantOver() {
		_map.OnEdgeSizeChange (_destCol);
		_camera.SetCameraColumn (_destCol, City.SKILL_GIANT_CAMERA_TIME);
	}

	//放大之后继续  
	public void StartToRun () {
		_startRunning = true;
		CanTickGameTime = true;
		CanChangeMonsterDir = true;

		// The footprint is enlarged only once growth has finished.
		_monster._areaX = _destAreaX;
		_monster._areaY = _destAreaY;

		_monster.StartToRun (_monster._dir);
		//开始动画
		var go =  SpineFactory.I.GetSpineObject(City.RES_EFFECT_BIGSMOKE,null);
        _spine = go.GetComponent<Spine.Unity.SkeletonAnimation>();
        _spine.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER + 2;
        _spine.state.SetAnimation(0,this.ANI_NAME,true);
		_spine.transform.localScale = _monster.transform.localScale;
	}

	//回复原状 
	public void TurnBack() {
		//结束雾气
		BEventMgr.I.dispatchEvent (GameEvent.HIDE_CLOUD);
		CanTickGameTime = false;
		_startRunning = false;
		if (_spine != null) {
            //结束动画
            SpineFactory.I.RecoveryToPool(_spine.gameObject);
			_spine = null;
		}

		// The map and camera are restored before the shrink starts.
		_map.OnEdgeSizeChange (City.GRID_COL);
		_camera.SetCameraColumn (City.GRID_COL, City.SKILL_GIANT_CAMERA_TIME);

		//收缩动画
		var localScale = _monster.transform.localScale;
		_ani = DOTween.Sequence ();
		// The shrink works from the current scale, not the original; AllOver then snaps back to
		// the recorded scale.
		for (var i = 0; i < City.SKILL_GIANT_MONSTER_REDUCE_NUM; i++) {
			var percent = (_effectNum-1) / City.SKILL_GIANT_MONSTER_REDUCE_NUM;
			BLog.Log ("怪兽scale：" + percent);
			localScale.x -= percent;
			localScale.y -= percent;
			_ani.Append (DOTween.To (() => _monster.transform.localScale, p => _monster.transform.localScale = p, localScale,
				City.SKILL_GIANT_MONSTER_REDUCE_TIME).SetEase (Ease.OutBack));                  
		}
		_ani.AppendCallback (AllOver);
	}
	
	public override void AllOver() {     
		base.AllOver();                
        _startRunning = false;
		_monster._areaX = _originAreaX;
		_monster._areaY = _originAreaY;
		_monster.transform.localScale = _originScale;
		_monster.StartToRun(_monster._dir);
	}


	public override  void StopAll()
	{
		base.StopAll();
		// Before Start the map, camera and monster references are unassigned.
		if (!this.Started) return; 

		// Killing the sequence also drops its pending callbacks.
		if (_ani != null) {
			_ani.Kill ();
			_ani = null;
		}
		if (_spine != null) {
            SpineFactory.I.RecoveryToPool(_spine.gameObject);
			_spine = null;
		}
		_map.OnEdgeSizeChange (City.GRID_COL);
		_camera.SetCameraColumn (City.GRID_COL);

		this.AllOver();
	}
}
