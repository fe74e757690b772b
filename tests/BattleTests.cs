using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using FairyGUI;
using Game.User;
using Newtonsoft.Json.Linq;
using PelbeRio;
using Table;
using UnityEngine;
using Xunit;

// The battle through the player (start, run, rewards, unlocks, drops, skills, weather, guide), then the rules it rests on.
public class BattleTests
{
	// the two steering pauses of a battle before the guide is over: a tap on the shown half goes on, the other is ignored
	const string Guide = "wait 3\ntouch 600 600\nwait 3\ntouch 100 600\nwait 3\ntouch 600 600\nwait 3\ntouch 100 600\n";
	const string Over = "wait 20\nui\n";

	static string Coins(string dump) => Regex.Match(dump, "txt_num \\[Text\\] \"(\\d+)\"").Groups[1].Value;
	static string Gold(string dump) => Regex.Match(dump, "btn_gold \\[Button\\] \"(\\d+)\"").Groups[1].Value;
	static int Count(string text, string what) => Regex.Matches(text, Regex.Escape(what)).Count;
	static bool Shows(string dump, int quality) => Regex.IsMatch(dump, "start_" + quality + " \\[Button:BattleStartEffect\\][^\n]*\n    icon \\[Loader\\]"); // its icon is up
	// games started 40 frames after the main screen shows and 42 after each reward: the arrow is at 0°, a perfect start
	static string Games(int n, string wait) => string.Concat(Enumerable.Repeat("click MainUI/btn_bg\n" + wait + "click ProgressReward/btn_recive\nframes 42\n", n));

	// a save past the guide (the city/egg/upgrade screens belong to other views): at `city`, speed and power at `level`, control `mode`
	static string Save(int city = 2001, int level = 0, int mode = 2) => PlayerRun.Saved((user, extra) =>
	{
		extra["CompGuide"]["guideOver"] = true;
		extra["CompGuide"]["guideIndex"] = 2;
		extra["CompCity"]["curCity"] = city;
		for (int id = 2002; id <= city; id++)
			((JArray)extra["CompCity"]["cityOwns"]).Add(new JObject { ["id"] = id, ["success"] = false, ["hisDistance"] = 0 });
		extra["CompUpgrade"]["upgrades"]["1"] = extra["CompUpgrade"]["upgrades"]["2"] = level;
	}, mode);

	[Fact]
	public void FirstBattleIsGuidedThenItsCoinsReachTheMainScreen()
	{
		string output = PlayerRun.Run(PlayerRun.Login + "ui\nclick MainUI/guide_start\nframes 10\nui\nwait 3\nui\ntouch 100 600\nframes 2\nui\n"
			+ "touch 600 600\nframes 2\nui\nwait 3\ntouch 100 600\nwait 3\ntouch 100 600\n" + Over + "click ProgressReward/btn_recive\nframes 60\nui\n");
		string[] dumps = output.Split("> ui");
		Assert.Contains("MainUI [Window] bg=idle guide=start", dumps[1]);
		Assert.Contains("BattleUI [Window]", dumps[2]);
		Assert.True(Shows(dumps[2], 3)); // the guided arrow stops at 0°: perfect
		Assert.Contains("[audio] sound music/game_start_perfect", output);
		Assert.Contains("guidestate=right", dumps[3]);
		Assert.Contains("guidestate=right", dumps[4]); // a tap on the wrong half does not go on
		Assert.Contains("guidestate=none", dumps[5]);
		Assert.Contains("ProgressReward [Window] progress=1", dumps[6]);
		Assert.Contains("bar [ProgressBar:BattleBar] value=100", dumps[6]); // past the finish line of 2001
		Assert.Contains("解锁新地图ID:2002", output);
		string coins = Coins(dumps[6]);
		Assert.True(int.Parse(coins) > 0);
		Assert.Contains("MainUI [Window] bg=idle guide=hand", dumps[7]);
		Assert.Equal(coins, Gold(dumps[7]));
		Assert.DoesNotContain("[exception]", output);
	}

	[Theory]
	[InlineData(23, 0)] // UMM
	[InlineData(29, 1)] // NICE
	[InlineData(35, 2)] // GREAT
	[InlineData(40, 3)] // PERFECT: the arrow swings ±40° at 2° a frame from 0° when the main screen shows; the tap's angle, read 2 frames later, sets the start
	public void TapTimingSetsTheStartQuality(int frames, int quality)
	{
		string output = PlayerRun.Run("frames 60\nclick LoadingUI/btn_start\nframes " + frames + "\nclick MainUI/btn_bg\nframes 3\nui\n", Save());
		Assert.True(Shows(output, quality));
		Assert.Contains(quality == 3 ? "game_start_perfect" : "game_start_normal", output);
	}

	[Theory]
	[InlineData(2, true)]  // halves of the screen: taps on the left keep the monster on the left edge, each bounce costs time
	[InlineData(1, false)] // any tap turns it round: it zigzags about the middle
	public void TapsSteerInTheSavedControlMode(int mode, bool pinned)
	{
		string taps = string.Concat(Enumerable.Repeat("frames 10\ntouch 100 600\n", 120));
		string output = PlayerRun.Run(PlayerRun.Login + "click MainUI/btn_bg\n" + taps + Over, Save(mode: mode));
		int edges = Count(output, "game_hit_edge");
		Assert.True(pinned ? edges > 10 : edges < 4, "edge hits: " + edges);
		Assert.Contains("ProgressReward [Window]", output);
	}

	[Fact]
	public void DoubleRewardGrantsTheCoinsAgainAfterAVideo()
	{
		string output = PlayerRun.Run(PlayerRun.Login + "click MainUI/btn_bg\n" + Guide + Over
			+ "click ProgressReward/btn_double_recive\nframes 15\nui\nwait 4\nui\n");
		string[] dumps = output.Split("> ui");
		Assert.Contains("AdLoading [Window] Waiting=loading", dumps[2]);
		Assert.Contains("[Ads] rewarded video closed, watched to the end", output);
		Assert.DoesNotContain("ProgressReward [Window]", dumps[3]);
		Assert.Equal(2 * int.Parse(Coins(dumps[1])), int.Parse(Gold(dumps[3])));
	}

	[Fact]
	public void SuperRewardMultipliesTheCoinsByTheLotteryDigitAndResetsTheProgress()
	{
		string dir = PlayerRun.NewDataDir();
		string output = PlayerRun.Run(PlayerRun.Login + "click MainUI/btn_bg\n" + Guide + Over + "click ProgressReward/btn_super_reward\nframes 5\nui\n"
			+ "click SuperRewardUI/btn_go\nwait 4\nui\nwait 8\nui\nclick SuperRewardUI/btn_recive\nframes 60\nui\n", dir);
		string[] dumps = output.Split("> ui");
		Assert.Contains("SuperRewardUI [Window] state=idle", dumps[2]);
		Assert.Contains("SuperRewardUI [Window] state=spin", dumps[3]);
		Assert.Contains("SuperRewardUI [Window] state=done", dumps[4]);
		int coins = int.Parse(Coins(dumps[1])), digit = int.Parse(Regex.Match(dumps[4], "txt_2 \\[Text\\] \"(\\d+)\"").Groups[1].Value);
		Assert.Contains("btn_gold [Button] \"" + Util.NumberToString(coins * digit) + "\"", dumps[5]); // 1000 and more read 1K
		string next = PlayerRun.Run(PlayerRun.Login + "click MainUI/btn_bg\n" + Guide + Over, dir);
		Assert.Contains("ProgressReward [Window] progress=1", next);
	}

	[Fact]
	public void ReachingTheCityDistanceUnlocksTheNextCityAndItsEggAndShowsTheTip()
	{
		string output = PlayerRun.Run(PlayerRun.Login + "click MainUI/btn_bg\n" + Guide + Over
			+ "click ProgressReward/btn_recive\nframes 60\nclick MainUI/bottom_node/btn_next\nframes 40\nui\n");
		Assert.Contains("解锁新地图ID:2002", output);
		Assert.Contains("获取新怪兽蛋：4006", output);
		Assert.Contains("NewCityTip [Window]", output.Split("> ui")[2]); // shown once the guide is over
	}

	[Fact]
	public void FixedDropsOfTheFirstThreeGamesEndInTheBag()
	{
		string dir = Save(level: 10);
		string output = PlayerRun.Run(PlayerRun.Login + Games(3, "wait 60\n") + "ui\n", dir);
		Assert.Contains("开始第 3 局游戏", output);
		Assert.True(Count(output, "game_item_drop") >= 3);
		Assert.Contains("right_node [Component:RightNode] upgrade=new", output); // the starter can be fed with 3001
		var bag = PlayerRun.ReadSave(dir).extra["CompBag"]["items"];
		Assert.Equal(3, (int)bag.First(i => (int)i["id"] == 3001)["num"]); // 500 m in games 1-3 (1000 m is not reached in every game)
	}

	[Fact]
	public void EnergyFillsTheGiantAndTrapsAndTheBombActOnTheMonster()
	{
		string output = PlayerRun.Run(PlayerRun.Login + Games(4, "wait 60\n"), Save(2005, 10)); // a giant that starts near the end is cut short
		Assert.Contains("开始第 3 局游戏", output);
		Assert.True(Count(output, "game_gain_energy") >= 3);
		Assert.Contains("怪兽scale", output); // the giant shrinks back after its 5 s
		Assert.Contains("game_trap_spring", output);
		Assert.Contains("game_trap_banana", output);
		Assert.Contains("[audio] sound music/game_trap_obstacle", output);
		Assert.Contains("game_bomb_fly_out", output); // launched when the HUD's warning line has twinkled
	}

	[Theory]
	[InlineData(2002, "rain", "game_weather_rain")]
	[InlineData(2003, "snow", "game_weather_snow")]
	[InlineData(2004, "thunder", null)]
	public void WeatherCitiesShowTheirHeavyPhasesInTheHud(int city, string page, string sound)
	{
		string dumps = string.Concat(Enumerable.Repeat("wait 1\nui\n", 16));
		string output = PlayerRun.Run(PlayerRun.Login + "click MainUI/btn_bg\n" + dumps, Save(city));
		Assert.Contains("weather [Component] weather=" + page, output);
		if (sound != null)
			Assert.Contains(sound, output);
	}

	// ---- the rules, called directly ----

	static void Tables(params int[] monsters)
	{
		PlayerRun.InProcess();
		PlayerRun.LoadTables();
		ClientData.I.monsterDic.Clear();
		foreach (int id in monsters)
			ClientData.I.monsterDic[id] = new MonsterInfo { id = id, level = 1 };
	}

	[Fact]
	public void StagesLayARoadNetworkAndOneOfEachTrapInsideTheView()
	{
		Tables(1001);
		var rule = new StageRule();
		rule.Change(DataCache.GetTableData<TableMap>(m => m.id == 2005));
		Stage pre = null;
		for (int i = 0; i < 6; i++)
		{
			var stage = new Stage();
			stage.CreateBuildingData(i, rule, pre);
			if (i == 0) // a road across the top row of the first stage, one up to it from the bottom
			{
				Assert.Equal(Enumerable.Range(0, 26).Select(x => 2 * x), stage._roads.Where(r => r._gridY == 14).Select(r => r._gridX).OrderBy(x => x));
				Assert.Contains(stage._roads, r => r._dir == RoadDir.VERTICAL && r._gridY == 0);
			}
			else
				Assert.NotEmpty(stage.GetTopRoad()); // then vertical roads go on upwards, stage after stage
			foreach (var type in new[] { BuildingType.SPRING, BuildingType.BANANA, BuildingType.ACCELERATE, BuildingType.GIANT_ENERGY })
			{
				var trap = Assert.Single(stage._builds, b => b._type == type);
				Assert.InRange(trap._gridX, 10, 52 - 10 - trap._areaX); // within the 32 columns the monster runs in
			}
			foreach (var building in stage._builds) // drawn over the middle of its cells (0.23 wide), an odd width too
				Assert.Equal((building._gridX + building._areaX / 2f) * 0.23f, building._x, 4);
			Assert.DoesNotContain(stage._builds, b => b._type == BuildingType.Z_ENERGY); // no monster with the Z-rush gene
			pre = stage;
		}
		var root = new GameObject("stage").AddComponent<StageRoot>();
		root._stageStartY = -5f; // stages are 3.68 high from there
		Assert.Equal(new[] { -1, 0, 1 }, new[] { -6f, -4f, 0.6f }.Select(root.GetStageIdFromMapPosY));
	}

	[Theory]
	[InlineData(3, new[] { 3001, 3004, 3012 })]
	public void FixedDropsFallOnceEachAtTheirDistanceAndAreReported(int game, int[] items)
	{
		var drop = new DropCtrl();
		drop.SetDropAbleList(4, new List<int> { 3002 });
		Assert.Equal(3002, drop.Drop());
		drop.SetDropAbleList(game, new List<int> { 3002 });
		Assert.Empty(drop._curDrops); // the last game's drops are not reported again
		var got = new List<int>();
		for (int distance = 0; distance <= 2000; distance += 50)
			for (int wreck = 0; wreck < 3; wreck++)
				if (drop.TryDrop(distance, out int id))
					got.Add(id);
		Assert.Equal(items, got);
		Assert.Equal(items, drop._curDrops);
	}

	[Fact]
	public void RandomDropsRollOnceEachStepAndHalveThePickedWeight()
	{
		var drop = new DropCtrl();
		drop.SetDropAbleList(4, new List<int> { 3001, 3002 });
		Assert.False(drop.TryDrop(299, out _));
		int drops = 0;
		for (int wreck = 0; wreck < 50; wreck++)
			if (drop.TryDrop(599, out int id))
				drops++;
		Assert.InRange(drops, 0, 1); // the 300 m step only
		Assert.Equal((true, false), (drop._dropState[0].state, drop._dropState[1].state));
		var before = drop._dropAbles.ToDictionary(d => d.id, d => d.weight);
		int picked = drop.Drop();
		Assert.Equal(before[picked] / 2, drop._dropAbles.First(d => d.id == picked).weight);
		Assert.Equal(drops + 1, drop._curDrops.Count);
	}

	[Fact]
	public void SkillsComeFromGenesAndTrapsAndFullEnergyPlaysZRushFirst()
	{
		Tables(1001, 1002, 1004);
		var skills = new SkillCtrl();
		skills.PrepareAll(DataCache.GetTableData<TableMap>(m => m.id == 2001));
		Assert.Equal(SkillType.Z_RUSH, skills._allDatas[0].skType);
		Assert.Equal(new[] { SkillType.GIANT, SkillType.Z_RUSH }, skills.GetMonsterSkillList().Select(s => s.skType)); // the HUD's two widgets
		Assert.Null(skills.GetSkillByType(SkillType.TRAP_BANANA).monsterGene);
		Assert.Equal(new[] { SkillType.TRAP_SPRING, SkillType.TRAP_ACCELERATE, SkillType.TRAP_BANANA, SkillType.TRAP_BARBETTE, SkillType.NONE },
			new[] { BuildingType.TRAP_CONTROL, BuildingType.TRAP_SPEEDUP, BuildingType.TRAP_ENERGY, BuildingType.BOMB, BuildingType.BIG }.Select(SkillCtrl.GetSkillTypeFromBuildingType));

		Assert.True(skills.TryToPlaySkill(skills.GetSkillByType(SkillType.TRAP_BANANA)));
		Assert.True(skills.TryToPlaySkill(skills.GetSkillByType(SkillType.TRAP_SPRING))); // a banana can be cut short
		Assert.IsType<SpringJump>(skills.GetCurrentSkill());
		skills.ResetData();
		foreach (var energy in skills.GetMonsterSkillList())
			for (int i = 0; i < 3; i++)
				energy.AddEnergy();
		Assert.True(skills.CheckNextSkill());
		Assert.IsType<ZRush>(skills.GetCurrentSkill());
		Assert.False(skills.TryToPlaySkill(skills.GetSkillByType(SkillType.TRAP_SPRING))); // a trap does not break a running z-rush
		Assert.Equal(0, skills.GetSkillByType(SkillType.Z_RUSH).curEnergy);
		Assert.True(skills.GetSkillByType(SkillType.GIANT).IsReady());

		skills.ResetData();
		skills.PlayFinalRush(true);
		Assert.IsType<FinalRush>(skills.GetCurrentSkill()); // a perfect start with the Final Slam gene
		BEventMgr.I.Update();
	}

	[Fact]
	public void EachStartReadsTheObstacleSkillAndOnlyTheRushRunsFaster()
	{
		PlayerRun.InProcess();
		var ctrl = new BattleCtrl();
		var start = new BattleStartParam { gameTimes = 4, power = 1, speed = 1, coin = 1, skillObstacle = 100, drops = new List<int>(), cfgDistance = 100 };
		ctrl.Start(start);
		ctrl.Start(start); // a second game on the same controller
		Assert.Equal(0.5f, ctrl._obstacleRatio); // obstacles cost half the time
		float normal = 120 * ctrl._angleRatio; // the base speed, times the bonus of a perfect start
		ctrl.Process(null);
		Assert.Equal(normal * 1.5f, ctrl._curSpeed, 2); // the rush
		while (!ctrl._rushOver)
			ctrl.Process(null);
		Assert.Equal(normal, ctrl._curSpeed, 2);
	}

	[Fact]
	public void SkillsOnTheMapSpinTheBananaAndAStoppedGiantLeavesNothingBehind()
	{
		Tables();
		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<AmplifyColorEffect>();
		ClientData.I.InitNetData(new S2CLoginResponse { info = new UserBaseInfo(), extra = new UserExtraInfo { curCity = 2005, curMonster = 1001, guideOver = true,
			monsterOwns = new List<MonsterInfo> { new MonsterInfo { id = 1001, level = 1 } }, cityOwns = new List<CityInfo> { new CityInfo { id = 2005 } } } });
		BattleMgr.I.InitScene();
		BattleMgr.I.ChangeMonster(0); // the manager outlives another test's engine and may still hold its monster id
		BattleMgr.I.InitScene();
		CityMap map = BattleMgr.I.GetMap();
		map.StartGame(1);
		var skills = map.GetSkillController();
		var monster = map.GetMonster();
		float edge = monster._edge;
		skills.TryToPlaySkill(skills.GetSkillByType(SkillType.TRAP_BANANA));
		for (int i = 0; i < 3; i++)
			map.Process();
		Assert.Equal(20f, monster._body.transform.localEulerAngles.z, 2); // started, then two turns of 10°

		skills.TryToPlaySkill(skills.GetSkillByType(SkillType.GIANT));
		map.Process();
		EngineLoop.Steps(150); // 2.5 s at 60 frames a second: grown, the camera widened, it runs
		map.Process();
		skills.ResetData();
		Assert.Single(SpineFactory.I._spineObjs["ani/effect/bigsmoke/skeleton"]); // its smoke is back in the pool
		Assert.Equal((edge, 32f), (monster._edge, BattleMgr.I.GetCamera()._curColNum)); // the edges and camera of 32 columns
		BEventMgr.I.removeAllEvent(BattleMgr.I);
	}

	[Fact]
	public void PooledAnimationsPlayTheNameAskedAndForgetTheLastHoldersSettings()
	{
		PlayerRun.InProcess();
		string played = null;
		var spine = AnimateMgr.AddMonsterSpine(new GGraph(), "monster_1", out _, "idle").GetComponent<Spine.Unity.SkeletonAnimation>();
		spine.state.Complete += entry => played = entry.Animation.Name;
		EngineLoop.Steps(40);
		Assert.Equal("idle", played);

		var drop = FrameAnimateFactory.I.GetFrameAnimate("weather/drop", "pooled", 2);
		drop.SetAutoRemove(true);
		drop.RemoveSelf();
		Assert.Same(drop, FrameAnimateFactory.I.GetFrameAnimate("weather/drop", "pooled", 2));
		drop.Play(false);
		for (int i = 0; i < 8; i++)
		{
			Thread.Sleep(50);
			EngineLoop.Step();
		}
		Assert.False(drop.isPlaying); // played through once
		Assert.Empty(FrameAnimateFactory.I._cache["pooled"]); // and still with its new holder
	}

	[Fact]
	public void BattleOverPaysCoinsAndItemsAndUnlocksOnceThenDoubleAndLotteryPayOnce()
	{
		Tables();
		var user = new LocalUser("battle", "");
		var battle = user._extra.GetComp<CompBattle>();
		battle.Parse(user, "{'gameTotal':1}"); // a stored record without the damaged buildings
		var reward = user._extra.GetComp<CompReward>();
		var city = user._extra.GetComp<CompCity>();
		battle.BattleOver(user, 2001, 120, 99, new List<int> { 3001 }, new Dictionary<int, int> { { 2, 3 } }, new S2CBattleOverResponse());
		Assert.Equal((120L, 1, 1), ((long)user._info.Gold, battle.superProgress, city.cityOwns.Count)); // 99 < 100 m: 2002 stays shut
		Assert.Equal(3, battle.damages[2]);
		string etc = "";
		var list = new List<RewardInfo>();
		Assert.True(reward.RecieveReward(user, RecieveRewardType.Double, ref etc, ref list, new NetMessageBase()));
		Assert.Equal(240L, (long)user._info.Gold);
		Assert.Equal(2, user._extra.GetComp<CompBag>().GetItem(3001).num);
		Assert.False(reward.RecieveReward(user, RecieveRewardType.Double, ref etc, ref list, new NetMessageBase()));

		for (int i = 0; i < 5; i++)
			battle.BattleOver(user, 2001, 10, 100 + i, null, null, new S2CBattleOverResponse());
		Assert.Equal(GameCfg.SUPER_PROGRESS, battle.superProgress);
		Assert.Equal(new[] { 2001, 2002 }, city.cityOwns.Select(c => c.id));
		Assert.Single(user._extra.GetComp<CompEgg>().eggList); // the egg of 2002 once, on the first clear
		Assert.True(reward.RecieveReward(user, RecieveRewardType.Lottery, ref etc, ref list, new NetMessageBase()));
		Assert.Equal(290L + 10 * (int.Parse(etc) - 1), (long)user._info.Gold); // the coins of one pending battle are multiplied
		Assert.Equal(0, battle.superProgress);
		BEventMgr.I.Update();
	}
}
