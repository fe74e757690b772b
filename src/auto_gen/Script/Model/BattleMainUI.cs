/*
 * Drives the in-battle HUD for one run. OnInit looks up the child components once, and OnShown
 * resets them for a new run and subscribes to battle events; OnShown depends on the fields OnInit
 * fills. Update reads the battle controller every frame to refresh the distance bar, the energy
 * bar, the previous-best marker and the optional debug text. Event handlers react to weather
 * changes, item drops, bomb flashes, red-bar flashes and a new best distance. Flying ItemEffect
 * icons from drops and skills go into dropEffect and onto GRoot, and RemoveEffect detaches them
 * once they report isOver.
 */
using System.Collections.Generic;
using Table;
using PelbeRio;
using Game.User;
using DG.Tweening;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

public class BattleMainUI : UIWindow
{
    private BattleBar battleBar;
    private BombLine bombLine;
    private GProgressBar energyBar;
    private GGroup debugGroup;
    private GTextField debugText;
    private BattleCtrl battleCtrl;
    private GComponent weather;
    private SkillEnergy[] skillComps;
    private BattleStartEffect[] startEffects;
    private BattleGuide battleGuide;

    private Transition weatherIn;
    private Transition weatherOut;
    private Transition bareffect;
    private bool isShowingWeatherTip;
    private List<ItemEffect> dropEffect;
    //新旧最优距离的显隐
    private Controller isVisibleNew;
    private Controller isVisiblePre;


    private CityMap _map;
    private BattleScore _battleScore;
    private BattleScore _newScore;
    private int hisDis;

	protected override void OnInit()
	{
		base.OnInit();
	    _map = BattleMgr.I.GetMap();
	    isShowingWeatherTip = false;
	    weatherIn = getTransition("in");
	    weatherOut = getTransition("out");
	    battleBar = GetChildByName("bar") as BattleBar;
        energyBar = GetProgressBar("energy");
	    debugGroup = GetChildByName("debug").asGroup;
	    debugText = GetChildInGroup("txt_debug", debugGroup).asTextField;
	    weather = GetChildByName("weather").asCom;
	    battleGuide = GetChildByName("guidectrl") as BattleGuide;
	    // ShowStartEffect indexes this array with (int)GameStartMode, so a mode whose value falls
	    // outside 0–3 would index past the array.
	    startEffects = new BattleStartEffect[4];
	    for (int i = 0; i < startEffects.Length; i++)
	    {
	        startEffects[i] = GetChildByName("start_" + i) as BattleStartEffect;
	    }
	    skillComps = new SkillEnergy[2];
	    // The two slots are named skill1 and skill2. SetParent gives each slot a reference back to
	    // this window so it can call SkillEffect.
	    for (int i = 0; i < 2; i++)
	    {
	        skillComps[i] = GetChildByName("skill" + (i + 1)) as SkillEnergy;
	        skillComps[i].SetParent(this);
        }
	    dropEffect = new List<ItemEffect>();
	    // The "red" transition on the energy bar is played by ShowBarEff when SHOW_BAR_RED fires.
	    bareffect = energyBar.GetTransition("red");

	    // From how they are used here, index 1 shows a score marker and index 0 hides it.
	    isVisibleNew = getController("state");
	    isVisiblePre = getController("statepre");
        _battleScore = GetChildByName("score_pre") as BattleScore;
	    _newScore = GetChildByName("score_new") as BattleScore;
	    bombLine = GetChildByName("bomb_line") as BombLine;
	    bombLine.Hide();
	}
    protected override void OnShown()
	{
		isVisibleNew.SetSelectedIndex(0);
		isVisiblePre.SetSelectedIndex(0);
		bombLine.Hide();
        CityInfo cityData = ClientData.I.GetCityInfo(ClientData.I.CurCityId);
		BattleUIParam param = _initParam as BattleUIParam;
	    battleCtrl = BattleMgr.I.GetMap().GetBattleController();
		// A null skill list is treated as empty, so every skill slot is hidden.
		List<SkillStruct> skillList = param.skillList;
		if(skillList == null){
			skillList = new List<SkillStruct>();
		}
	    for (int j = 0; j < startEffects.Length; j++)
	    {
	        startEffects[j].Hide();
	    }
		for(int i=0;i<skillComps.Length;i++){
			// Slot i gets the i-th skill, or null, which hides that slot. For example, with one
			// skill, skill1 shows and skill2 hides.
			skillComps[i].UpdateSkillData(i < skillList.Count ? skillList[i] : null);
		}

		if(City.DEBUG_INFO){
			debugGroup.visible = true;
		}else{
			debugGroup.visible = false;
		}
        int ratio = 100;
	    // Only in the farthest city does the bar get a partial value: hisDistance*100/distance in
	    // integer math, so 1500 of 4000 gives 37. Every other city keeps 100.
	    if (ClientData.I.CurCityId == ClientData.I.FarthestCityId)
	    {
	        TableMap cityRow = DataCache.GetTableData<TableMap>(c => c.id == cityData.id);
	        ratio = cityData.hisDistance * 100 / cityRow.distance;
	    }
        //bar
        battleBar.progressTo(ratio, true);//击飞城市，默认遗产进度为100%

		// The false call is the same form UpdateProgress makes every frame, so this starts the
		// run's own progress at 0.
		battleBar.progressTo(0f, false);
	    // Energy starts full; from the next frame UpdateProgress replaces it with the share of
	    // time left.
	    energyBar.value = 100;
		isShowingWeatherTip = false;
		weather.visible = false;
		BEventMgr.I.addEvent(GameEvent.GAME_RESET, this, CloseSelf);
		BEventMgr.I.addEvent(GameEvent.WEATHER_CHANGE, this, UpdateWeather);
		BEventMgr.I.addEvent(GameEvent.DROP_ITEM, this, DropEffect);
		BEventMgr.I.addEvent(GameEvent.BOMB_TWINKLE, this, ShowTwinkle);
		BEventMgr.I.addEvent(GameEvent.SHOW_BAR_RED, this, ShowBarEff);
        BEventMgr.I.addEvent(GameEvent.GAME_BEST_DISTANCE, this, ShowScoreNew);
	    // The cached hisDis lets MoveScorePre place the previous-best marker each frame. The
	    // marker is only shown when the stored distance is positive.
	    hisDis = cityData.hisDistance;
	    if (hisDis > 0)
	    {
            isVisiblePre.SetSelectedIndex(1);
	        _battleScore.UpdateScore(hisDis, ScoreMode.PRE);
	    }
		ShowStartEffect(param.startMode);
	}

    private void ShowScoreNew(object data)
    {
        // The payload is parsed from its text, so any object whose ToString is an integer works;
        // other text throws a FormatException.
        int newDis = int.Parse(data.ToString());
        _newScore.UpdateScore(newDis, ScoreMode.NEW);
        _newScore.UpdatePosition(newDis);
        _newScore.sortingOrder = City.Z_MONSTER + 2;
        // A positive distance shows the new-record marker, and zero or below hides it again.
        if (newDis > 0) //创造新记录
        {
            isVisibleNew.SetSelectedIndex(1);
        }
        else
        {
            isVisibleNew.SetSelectedIndex(0);
        }

      
    }

    public override void Update(float dt, float now, int frame)
	{
		// The debug string is rebuilt every frame, and only while City.DEBUG_INFO is set.
		if(City.DEBUG_INFO){
			string debugStr = " ----- 调试信息 ----- ";
			debugStr += "\n速度："+Mathf.CeilToInt(battleCtrl._curSpeed);
			debugStr += "\n距离："+Mathf.CeilToInt(battleCtrl._distance);
			debugStr += "\n金币："+Mathf.CeilToInt(battleCtrl._coin);
			debugStr += "\n移动时间："+Util.ParseFloat(battleCtrl._useTime, 3)+" s";
			debugStr += "\n时间上限："+Util.ParseFloat(battleCtrl._totalTime, 3)+" s";
			debugStr += "\n减少时间："+Util.ParseFloat(battleCtrl._totalReduce, 3)+" s";
			debugStr += "\n---------------";
			debugStr += "\n角度加成："+Util.ParseFloat(battleCtrl._angleRatio, 3);
			debugStr += "\n速度加成："+Util.ParseFloat(battleCtrl._speedRatio, 3);
			debugStr += "\n时间加成："+Util.ParseFloat(battleCtrl._timeRatio, 3);
			debugStr += "\n金币加成："+Util.ParseFloat(battleCtrl._coinRate, 3);
			debugStr += "\n距离加成："+Util.ParseFloat(battleCtrl._disRatio, 3);
			debugStr += "\n溢出加成："+Util.ParseFloat(battleCtrl._extraRatio, 3);
			debugStr += "\n---------------";
			debugStr += "\n撞墙次数："+battleCtrl._hitEdgeTimes;
			debugStr += "\n摧毁总数："+battleCtrl._hitBuildingTimes;
			// The destroy counts are read by fixed index; slots 4 and 5 are summed into a single
			// line.
			int[] beats = battleCtrl._destroys;
			debugStr += "\n -- 树："+(beats[4]+beats[5]);
			debugStr += "\n -- 小房子："+beats[3];
			debugStr += "\n -- 大房子："+beats[2];
			debugStr += "\n -- 金房子："+beats[6];
			debugStr += "\n -- 障碍物："+beats[7];

			debugText.text = debugStr;
		}
		if(dropEffect!=null)
		{
			RemoveEffect();
		}
	    MoveScorePre();
	    UpdateProgress();
	}

    private void UpdateProgress()
    {
        if (battleCtrl == null || battleCtrl._maxDistance <= 0)
            return;
        // Progress is a percentage clamped to 100. For example, a _distance of 750 against a
        // _maxDistance of 1000 gives 75, and 1200 gives 100.
        float ratio = battleCtrl._distance * 100f / battleCtrl._maxDistance;
        if (ratio > 100)
            ratio = 100;
        battleBar.progressTo(ratio, false);
        // The energy bar shows remaining time as a percentage: a total of 30 s with 12 s used
        // gives 18*100/30 = 60.
        float energyLeft = battleCtrl._totalTime - battleCtrl._useTime;
        energyBar.value = energyLeft * 100.0f / battleCtrl._totalTime;
	}

    private void ShowBarEff()
    {
		bareffect.Play();
	}

    public void MoveScorePre()
    {
        if (hisDis > 0)
        {
            // This runs every frame from Update, so the marker is projected from world to screen
            // again each time.
            _battleScore.UpdatePosition(hisDis);
        }
    }

    protected override void  OnHideEnd()
    {
        base.OnHideEnd();
        if (dropEffect != null)
        {
            // ForceStop sets isOver on each effect, so the RemoveEffect call that follows detaches
            // every one of them.
            for (int i = dropEffect.Count - 1; i >= 0; i--)
            {
                dropEffect[i].ForceStop();
            }
            RemoveEffect();

        }
    }

    /// <summary>
	/// UI更新天气
	/// </summary>
	/// <param name="data"></param>
	private void UpdateWeather(object data)
	{
		// Only heavy weather shows a tip; a non-heavy change hides a tip that is already showing.
		WeatherChangeStruct weatherData = data as WeatherChangeStruct;
		//天气目前设计为，出现特殊大天气，就出现提示，否则不出现提示
		if(weatherData.isHeavy)
		{
			string pageStr = "";
			switch(weatherData.type)
			{
				case WeatherType.RAIN:
				pageStr = "rain";
				break;
				case WeatherType.SNOW:
				pageStr = "snow";
				break;
				case WeatherType.THUNDER:
				pageStr = "thunder";
				break;
			}
			// Weather types other than rain, snow and thunder leave pageStr empty, so no tip
			// appears for them.
			if(!string.IsNullOrEmpty(pageStr))
			{
				weather.visible = true;
				isShowingWeatherTip = true;
				weather.GetController("weather").selectedPage = pageStr;
				// WEATHER_CHANGE_TIP_IN is dispatched only after the in-transition completes.
				weatherIn.Play(()=>{
					//在天气提示出来后，调整气泡
					BEventMgr.I.dispatchEvent(GameEvent.WEATHER_CHANGE_TIP_IN);
				});
			}
		}else if(isShowingWeatherTip)
		{
			// The panel is hidden only when the out-transition ends. The flag is cleared at once,
			// so a second non-heavy event does not replay it.
			weatherOut.Play(()=>{
					weather.visible = false;
			});
			isShowingWeatherTip = false;
		}
	}

    /// <summary>
	/// UI立即更新闪光界面的位置
	/// </summary>
	/// <param name="data"></param>
	private void ShowTwinkle(object data)
	{
		// Only the x coordinate is carried through the world-to-screen-to-local conversion,
		// because the bomb line is placed horizontally.
		float worldDis = float.Parse(data.ToString());
		Vector3 vec = Vector3.zero;
		vec.x = worldDis;
		vec = Camera.main.WorldToScreenPoint(vec);
		Vector2 vec2 = Vector2.zero;
		vec2.x = vec.x;
		vec2 = this.GlobalToLocal(vec2);
		bombLine.Show(vec2.x);
	}

	private void ShowStartEffect(GameStartMode mode)
	{
		startEffects[(int)mode].Play();
	}

	/// <summary>
	/// 捡起道具时初始化
	/// </summary>
	/// <param name="data">Data.</param>
	private void DropEffect(object data)
	{
		// Each drop gets its own ItemEffect on GRoot, and the effect is tracked until it reports
		// isOver.
		ItemEffect effect = new ItemEffect();
		effect.DropEffect(data);
		dropEffect.Add(effect);
		GRoot.inst.AddChild(effect);
	}

	/// <summary>
	/// SkillEnergy calls this through the reference given by SetParent.
	/// </summary>
	public void SkillEffect(Vector3 worldPos, Vector3 toPos, string iconUrl)
	{
		ItemEffect effect = new ItemEffect();
		effect.SkillEffect(worldPos, toPos, iconUrl);
		dropEffect.Add(effect);
		GRoot.inst.AddChild(effect);
	}

	private void RemoveEffect()
	{
		// Iterating backwards keeps RemoveAt from skipping the entry after each one removed.
		for(int i=dropEffect.Count-1;i>=0;i--)
		{
			ItemEffect effect = dropEffect[i];
			if(effect.isOver)
			{
				GRoot.inst.RemoveChild(effect);
				dropEffect.RemoveAt(i);
				}
		}
	}
}
