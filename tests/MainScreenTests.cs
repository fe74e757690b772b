/*
 * Drives the main screen through PlayerRun scripts: each test builds a save, runs commands such as
 * click, frames, wait, sleep and ui after the shared Login prefix, and checks the printed UI dumps
 * and log lines. Saved marks the guide as done before applying a test's own changes, Cities seeds
 * the city list and one egg, Run fails on any exception or error marker, and InOrder checks that
 * text pieces appear in sequence. The second half calls the same game rules directly on a
 * LocalUser built over freshly loaded tables: upgrade costs, offline gold, the daily video limit,
 * city changes, city map order and the watch cool-down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FairyGUI;
using Game.User;
using Newtonsoft.Json.Linq;
using PelbeRio;
using Table;
using UnityEngine;
using Xunit;
using static PlayerRun;

// Main-screen jobs through the player (upgrades, offline gold, city map, settings, diamonds, messages, guide,
// rating, tips, background, banner), then the rules they rest on called directly.
public class MainScreenTests : IDisposable
{
	readonly string dir = PlayerRun.InProcess();

	public void Dispose() => Directory.Delete(dir, true);

	// the save the first sign-in leaves, as later play changes it, the guide done
	static string Saved(Action<JObject, JObject> change) => PlayerRun.Saved((user, extra) =>
	{
		// The test's change runs after these flags are set, so a test can reopen a guide step, as
		// the egg-guide test does with guideEgg.
		extra["CompGuide"] = JObject.FromObject(new { guideOver = true, guideIndex = 2, showLikeTime = 0, showLikePlayNum = 0, guideOffline = true, guideEgg = true });
		change(user, extra);
	});

	// cities opened up to the last one, the others cleared; with the egg the first clear gives
	static void Cities(JObject extra, params int[] ids)
	{
		// For ids 2001, 2002, 2003, the first two are cleared with a distance of 100 and 2003 is
		// open but not cleared. The city list and egg list are replaced outright, and extra must
		// already hold CompCity and CompEgg objects or the indexing throws.
		var owns = new JArray();
		for (int i = 0; i < ids.Length; i++)
			owns.Add(JObject.FromObject(new { id = ids[i], success = i < ids.Length - 1, hisDistance = i < ids.Length - 1 ? 100 : 0 }));
		extra["CompCity"]["cityOwns"] = owns;
		extra["CompEgg"]["eggList"] = JArray.FromObject(new[] { new { id = 4006, startTime = DateTime.Now, state = 0, index = -1, isNew = true } });
	}

	static string Run(string script, string data = null)
	{
		string output = PlayerRun.Run(Login + script, data);
		// The pattern matches either "[exception]" or "[error]", so any logged failure fails the
		// test, even if the dumps look right.
		Assert.DoesNotMatch("\\[(exception|error)\\]", output);
		return output;
	}

	static void InOrder(string text, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			// The search resumes just past the previous match, so the parts must appear in order
			// without overlapping; for example, "b" then "a" is found in "a b a" through its
			// second "a".
			int found = text.IndexOf(part, at, StringComparison.Ordinal);
			Assert.True(found >= 0, "missing in order: " + part);
			at = found + part.Length;
		}
	}

	[Fact]
	public void UpgradeTabsShowLevelCostAndBonusAndNextSpendsTheGold()
	{
		const string next = "click MainUI/bottom_node/btn_next\nframes 3\n";
		// The save has 1260 gold and upgrade 2 at level 9; the script dumps the screen, presses
		// next, dumps it, switches to the strength tab, dumps it, presses next three times and
		// dumps it once more.
		string[] d = Dumps(Run("ui\n" + next + "ui\nclick MainUI/bottom_node/list_tab/tab_strength\nframes 2\nui\n" + next + next + next + "ui\n",
			Saved((user, extra) => { user["Gold"] = 1260; extra["CompUpgrade"]["upgrades"]["2"] = 9; })));
		InOrder(d[1], "btn_gold [Button] \"1.26K\"", "lv=normal", "tab_speed [Button] selected", "btn_next", "txt_cost [Text] \"1.2K\"", "txt_lv [Text] \"9\"", "\"+180%\"");
		// 1260 - 1200 leaves 60 gold, level 10 is the maximum, so next disappears, and the bonus
		// moves from +180% to +200%, 20% per level.
		InOrder(d[2], "btn_gold [Button] \"60\"", "lv=max", "txt_lv [Text] \"10\"", "\"+200%\"");
		Assert.DoesNotContain("btn_next", d[2]);
		InOrder(d[3], "lv=normal", "tab_strength [Button] selected", "btn_next", "txt_cost [Text] \"20\"", "txt_lv [Text] \"0\"", "\"+0%\"");
		// 20 for level 1, 20 for level 2, then 50 is more than the 20 left: the gold-limit tip plays
		InOrder(d[4], "playing=goldTip", "btn_gold [Button] \"20\"", "txt_cost [Text] \"50\"", "txt_lv [Text] \"2\"", "\"+40%\"");
		// a save without the upgrades (levels start at 0) and gold past the 32-bit range: next spends 20 and the gold syncs
		d = Dumps(Run("ui\n" + next + "ui\n", Saved((user, extra) => { user["Gold"] = 3000000010L; extra.Remove("CompUpgrade"); })));
		InOrder(d[1], "btn_gold [Button] \"3B\"", "txt_lv [Text] \"0\"");
		InOrder(d[2], "btn_gold [Button] \"2.99B\"", "txt_lv [Text] \"1\"");
	}

	[Fact]
	public void OfflineGoldGrowsEveryTenSecondsAndAfterFourHoursCanBeDoubledByAVideo()
	{
		string output = Run("ui\nclick MainUI/btn_collect\nframes 5\nui\nclick GetItemSimple/double_receive\nwait 4\nui\nsleep 11\nui\nclick MainUI/btn_collect\nframes 5\n",
			Saved((user, extra) => extra["CompOffline"]["lastCollectTime"] = extra["CompOffline"]["realRefreshTime"] = DateTime.Now.AddHours(-5)));
		string[] d = Dumps(output);
		// 5 hours are 1800 ten-second blocks of 2 gold each, which gives 3600.
		Assert.Contains("btn_collect [Button:CollectBtn] \"3.6K\"", d[1]);
		InOrder(d[2], "GetItemSimple [Window] type=gold", "txt_gold [Text] \"x3.6K\"", "double_receive");
		InOrder(d[3], "MainUI", "btn_gold [Button] \"7.2K\"", "btn_collect [Button:CollectBtn] \"0\"");
		Assert.Contains("btn_collect [Button:CollectBtn] \"2\"", d[4]);
		// The video doubles the 3600, giving 7200; after the 11-second sleep, one new block has
		// built up before the ordinary collect.
		InOrder(output, "双倍领取", "> click GetItemSimple/double_receive", "watched to the end", "最终金币7200", "> sleep 11", "> click", "普通领取");
		// Only the text after the last click is searched, and the pattern accepts a collect of
		// either 2 or 4, which ends at 7202 or 7204.
		Assert.Matches("领取金币[24],最终金币720[24]", output.Substring(output.LastIndexOf("> click")));
	}

	[Fact]
	public void CityMapShowsTheCitiesInSnakeOrderAndWreckChangesTheCity()
	{
		// Cities does not set curCity, so the dumps show city 1 as current, 2 as cleared and 3 as
		// open.
		string data = Saved((user, extra) => Cities(extra, 2001, 2002, 2003));
		string[] d = Dumps(Run("click MainUI/top_node/btn_build\nframes 30\nui\nclick CityUI/listComp/city_list/5\nframes 2\nui\n"
			+ "click CityUI/listComp/city_list/1\nframes 2\nui\nclick CityUI/city_info/btn_wreck\nframes 30\nui\nclick MainUI/top_node/btn_build\nframes 30\nui\n", data));
		// The list shows the cities in snake order: places 0 to 2 show cities 1 to 3 and places 3
		// to 5 show 6, 5, 4, which is why the click on list place 5 opens city 4.
		InOrder(d[1], "\"1\" selected state=current", "\"2\" state=success", "\"3\" state=unlocked", "\"6\" state=locked", "\"5\" state=locked", "\"4\" state=locked",
			"city_info [Label:CityInfoFrame] state=current", "txt_index [Text] \"1\"");
		InOrder(d[2], "CityInfoFrame] state=locked", "url=icon/city/pic_2004", "txt_index [Text] \"4\"");
		// A locked city offers no wreck button, while the open city 2 in the next dump does.
		Assert.DoesNotContain("btn_wreck", d[2]);
		InOrder(d[3], "CityInfoFrame] state=unlocked", "url=icon/city/pic_2002", "txt_index [Text] \"2\"", "btn_wreck");
		// Wreck closes the map and moves the main screen to city 2002, mission 2.
		Assert.DoesNotContain("CityUI", d[4]);
		InOrder(d[4], "url=icon/city/head_2002", "txt_mission [Text] \"2\"");
		InOrder(d[5], "\"1\" state=success", "\"2\" selected state=current", "CityInfoFrame] state=current", "txt_index [Text] \"2\"");
		// the save keeps it: the next battle starts in that city
		Assert.Contains("txt_mission [Text] \"2\"", Run("ui\n", data));
	}

	[Fact]
	public void SettingsSwitchSoundShakeAndControlAndKeepThemAcrossARestart()
	{
		// One fresh data directory is shared by both runs, so the second run shows what the first
		// one stored.
		string data = PlayerRun.NewDataDir();
		string first = Run("click MainUI/top_node/btn_setting\nframes 5\nui\nclick SettingUI/btn_sound\nclick SettingUI/btn_shake\nclick SettingUI/btn_onetouch\n"
			+ "frames 2\nui\nclick SettingUI/n27\nframes 5\nui\nclick PolicyUI/popFrame/btn_close\nframes 5\nclick SettingUI/popFrame/btn_close\nframes 5\nui\n", data);
		string[] d = Dumps(first);
		InOrder(d[1], "ctrl=two", "btn_sound [Button] unselected", "btn_shake [Button] unselected");
		// The click sound plays before muting, then the music is muted; the next line checks that
		// no sound plays after that.
		Assert.Contains("> click SettingUI/btn_sound\n[audio] sound music/ui_btn\n设置静音~\n[audio] mute music/bgm_main\n", first);
		Assert.DoesNotContain("[audio] sound", first.Substring(first.IndexOf("设置静音~")));
		// Selected means switched off here: after the clicks both switches are selected and the
		// control mode has changed from two to one.
		InOrder(d[2], "ctrl=one", "btn_sound [Button] selected", "btn_shake [Button] selected");
		Assert.Contains("PolicyUI [Window]", d[3]);
		Assert.DoesNotContain("SettingUI", d[4]);

		string second = Run("click MainUI/top_node/btn_setting\nframes 5\nui\nclick SettingUI/btn_sound\nframes 2\nclick SettingUI/btn_twotouch\nui\n", data);
		d = Dumps(second);
		// d[0] covers the sign-in of the second run, and it has no audio at all, so the mute
		// survived the restart.
		Assert.DoesNotContain("[audio]", d[0]);
		InOrder(d[1], "ctrl=one", "btn_sound [Button] selected", "btn_shake [Button] selected");
		InOrder(second, "> click SettingUI/btn_sound", "开启声音~", "[audio] play music/bgm_main (loop)");
		InOrder(d[2], "ctrl=two", "btn_sound [Button] unselected");
		// The control mode is stored in PlayerPrefs.json under this key, with 2 after the click on
		// btn_twotouch.
		Assert.Contains("\"wreckitkaiju_control\": 2", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
	}

	[Fact]
	public void DiamondButtonGivesAHundredForAVideoThenCountsDownTheCoolDownAndHoldsTheDailyLimit()
	{
		const string diamond = "click MainUI/top_node/node/btn_diamond\n";
		string output = Run(diamond + "wait 4\nui\n" + diamond + "frames 5\nui\nwait 2\nui\nclick JewelCD/popFrame/btn_close\nframes 5\nui\n", Saved((user, extra) => { }));
		string[] d = Dumps(output);
		// The first click plays a video and leaves 4 views for the day; the button then shows 100
		// diamonds.
		InOrder(d[0], "请求播放视频：MainUI", "watched to the end", "记录观看视频次数 : 剩余 4");
		Assert.Contains("btn_diamond [Button] \"100\"", d[1]);
		// Split gives two pieces, so the video was requested exactly once; the second click opens
		// the cool-down window instead.
		Assert.Equal(2, output.Split("请求播放视频").Length);
		// The cool-down starts at 04:59 and has dropped to 04:57 after the 2-second wait.
		InOrder(d[2], "JewelCD [Window] stateButton=counting", "txt_count [Text] \"4\"", "txt_time [Text] \"04:59\"");
		Assert.DoesNotContain("n9", d[2]);
		Assert.Contains("txt_time [Text] \"04:57\"", d[3]);
		Assert.DoesNotContain("JewelCD", d[4]);

		string limit = Run(diamond + "frames 5\nui\n", Saved((user, extra) =>
		{
			extra["CompOffline"]["limitWatchTime"] = 0;
			extra["CompOffline"]["lastGetJewelWatchTime"] = DateTime.Now;
		}));
		// With no views left and the last view just now, the window shows count 0 and a time, and
		// no video is requested. The pattern allows any number of indented lines between the
		// window and txt_count.
		Assert.Matches("JewelCD \\[Window\\] stateButton=counting\n(  .*\n)*  txt_count \\[Text\\] \"0\"\n  txt_time \\[Text\\] \"\\d\\d:\\d\\d", limit);
		Assert.DoesNotContain("请求播放视频", limit);
	}

	[Fact]
	public void NewCityEggAndMonsterMessagesShowOnceAndGoChangesToTheNewCity()
	{
		string data = Saved((user, extra) =>
		{
			Cities(extra, 2001, 2002);
			((JArray)extra["CompMonster"]["monsterOwns"]).Add(JObject.FromObject(new { id = 1002, level = 1, feeded = new int[0], isNew = true }));
			var msgs = new JArray();
			foreach (var (type, etc) in new[] { (PropertyType.City, 2001), (PropertyType.Egg, 4006), (PropertyType.Monster, 1002) })
				msgs.Add(JObject.FromObject(new { id = msgs.Count + 1, proType = (int)type, etcId = etc }));
			extra["CompMessage"] = JObject.FromObject(new { messageId = 3, lastSendId = 0, msgs });
		});
		string[] d = Dumps(Run("ui\nclick NewCityTip/btn_go\nframes 30\nui\nclick GetItemSimple/receive\nframes 30\nui\nwait 3\nui\n"
			+ "click GetItemSimple/receive\nframes 30\nui\n", data));
		// The tip for the cleared city shows number 1 in white and the next city, 2, in gray,
		// while the mission is still 1 until Go is pressed.
		InOrder(d[1], "NewCityTip [Window] c1=normal", "txt_white_id [Text] \"1\"", "txt_gray_id [Text] \"2\"", "url=icon/city/unlock_2002", "txt_mission [Text] \"1\"");
		InOrder(d[2], "GetItemSimple [Window] type=egg", "url=icon/eggBig/4006", "txt_mission [Text] \"2\"");
		InOrder(d[3], "GetItemSimple [Window] type=monster", "monsterSpine [Component:MonsterSpine] shade=normal", "url=icon/eggBig/4006");
		Assert.Contains("monsterSpine [Component:MonsterSpine] shade=shade", d[4]); // the egg hatched into the monster
		Assert.DoesNotContain("GetItemSimple", d[5]);

		// A second run on the same save shows neither popup, so each message is consumed and
		// stored once it has been shown.
		string again = Run("frames 30\nui\n", data);
		Assert.DoesNotContain("NewCityTip", again);
		Assert.DoesNotContain("GetItemSimple", again);
	}

	[Fact]
	public void GuideShowsTheOfflineGoldStepAndTheHoleOnTheEggButton()
	{
		// Run without a save starts with the guide unfinished; after 11 seconds one offline block
		// of 2 gold is collected.
		string[] d = Dumps(Run("sleep 11\nclick MainUI/btn_collect\nframes 3\nui\nwait 4\nui\n"));
		InOrder(d[0], "> click MainUI/btn_collect", "最终金币2");
		// During the guide step the collect button carries visble=guide under a touch hint; 4
		// seconds later the hint is gone and the flag reads tip.
		InOrder(d[1], "tip_touch [Graph]", "btn_collect [Button:CollectBtn] \"0\" visble=guide");
		Assert.DoesNotContain("tip_touch", d[2]);
		Assert.Contains("visble=tip", d[2]);

		// Turning guideEgg off on a save past city 2001 brings back the egg step, with a hole over
		// the egg button on the main screen.
		string egg = Run("frames 10\nui\n", Saved((user, extra) => { Cities(extra, 2001, 2002); extra["CompGuide"]["guideEgg"] = false; }));
		InOrder(egg, "GuideUI [Window]", "hole [Graph]", "MainUI [Window]", "left_node", "btn_egg [Button]");
	}

	[Theory]
	[InlineData("btn_like")]
	[InlineData("btn_dislike")]
	public void RatingPromptOpensAfterEnoughPlaysInAFarCityAndClosesOnLikeOrDislike(string button)
	{
		// Three cities and a play count of 1 are enough for the prompt to open as soon as the game
		// starts.
		string data = Saved((user, extra) => { Cities(extra, 2001, 2002, 2003); extra["CompGuide"]["showLikePlayNum"] = 1; });
		string output = Run("ui\nclick LikeUI/" + button + "\nframes 10\nui\n", data);
		string[] d = Dumps(output);
		Assert.Contains("LikeUI [Window]", d[1]);
		Assert.DoesNotContain("LikeUI", d[2]);
		// Only the like button opens the store page.
		Assert.Equal(button == "btn_like", output.Contains("OpenUrl https://play.google.com/store/apps/details?id=com.example.game"));
		// The prompt does not come back on the next run of the same save, whichever button closed
		// it.
		Assert.DoesNotContain("LikeUI", Run("ui\n", data));
	}

	[Fact]
	public void TipShowsItsTextAndGoes()
	{
		string data = PlayerRun.NewDataDir();
		// PlayerRun.Run is called directly, without Login or the error check, and the loading
		// screen's start button is pressed with the InputAccount pref set to 1, which brings up
		// the common tip.
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"int\":{\"InputAccount\":1}}");
		string[] d = Dumps(PlayerRun.Run("frames 60\nclick LoadingUI/btn_start\nframes 5\nui\nwait 2\nui\n", data));
		InOrder(d[1], "CommonTip [Window]", "CommonTipItem [Component:TipItem] type=normal playing=t1", "txt_title [Text] \"请输入账号\"");
		// After 2 seconds the tip item has gone.
		Assert.DoesNotContain("CommonTipItem", d[2]);
	}

	[Fact]
	public void BackgroundPausesTheMusicAndComingBackResumesItAndGrantsTheSharedEgg()
	{
		// The egg id is cached in the save, and it is granted only after the game comes back from
		// pause.
		string output = Run("frames 5\npause\nframes 30\nresume\nframes 5\n", PlayerRun.Saved((user, extra) => extra["CompEgg"]["cacheEggId"] = 4008));
		InOrder(output, "[audio] play music/bgm_main (loop)", "> pause\n[audio] pause music/bgm_main", "> resume\n[audio] resume music/bgm_main", "获取新怪兽蛋：4008");
		Assert.DoesNotContain("获取新怪兽蛋", output.Substring(0, output.IndexOf("> resume")));
	}

	[Fact]
	public void BannerShowsWhileAPopupIsOpenAndHidesAfter()
	{
		string output = Run("click MainUI/top_node/btn_setting\nframes 5\nui\nclick SettingUI/popFrame/btn_close\nframes 5\nui\n");
		// Before the settings popup opens, the output holds no banner line at all.
		Assert.DoesNotContain("banner", output.Substring(0, output.IndexOf("> click MainUI/top_node/btn_setting")));
		InOrder(output, "需要展示banner，请求显示\n[Ads] show banner\n[Ads] banner shown", "> ui\nSettingUI [Window]",
			"> click SettingUI/popFrame/btn_close", "需要关闭banner，隐藏banner\n[Ads] hide banner\n[Ads] banner hidden", "> ui");
		Assert.DoesNotContain("SettingUI", Dumps(output)[2]);
	}

	// ---- the rules the jobs rest on, called directly ----

	static LocalUser NewUser()
	{
		// Fresh tables and a new in-process user, so each rule test starts from the first-sign-in
		// state.
		PlayerRun.LoadTables();
		return new LocalUser("t", "");
	}

	[Theory]
	[InlineData(2, 0, 20, false, 0, 1, 0)]        // level 0 pays the level-1 row
	[InlineData(2, 1, 20, false, 0, 2, 0)]        // level 1 pays the same row again
	[InlineData(2, 1, 19, false, 10001, 1, 19)]   // not enough gold
	[InlineData(1, 3, 0, true, 0, 4, 0)]          // free
	[InlineData(3, 10, 5000, false, 2, 10, 5000)] // the last level is max
	[InlineData(7, 0, 100, false, 2, 0, 100)]     // no such attribute
	public void EvolutionRaisesTheLevelForTheCostOfTheCurrentRow(int type, int level, long gold, bool free, int result, int levelAfter, long goldAfter)
	{
		LocalUser user = NewUser();
		var upgrade = user._extra.GetComp<CompUpgrade>();
		// Only types the save already has are set, so type 7 stays absent, reads as level 0 and is
		// refused with result 2.
		if (upgrade.upgrades.ContainsKey(type))
			upgrade.upgrades[type] = level;
		user._info.Gold = gold;
		var rep = new S2CEvolutionResponse();
		bool ok = upgrade.Evolution(user, type, free, rep);
		// The call must succeed exactly when result is 0, and a refusal leaves both level and gold
		// unchanged.
		Assert.Equal((result == 0, result, levelAfter, goldAfter), (ok, rep.result, upgrade.GetItemLevel(type), user._info.Gold));
	}

	[Fact]
	public void OfflineGoldCountsWholeTenSecondBlocksKeepsTheRestAndDoublesOnClaim()
	{
		LocalUser user = NewUser();
		var offline = user._extra.GetComp<CompOffline>();
		offline.lastCollectTime = DateTime.Now.AddSeconds(-25);
		// 25 seconds give 2 whole blocks of 2 gold, which is 4.
		Assert.Equal(4, offline.RefreshOffline(user)); // 2 blocks of 2 gold (city 2001, offline level 0)
		Assert.Equal(4, offline.offlineGold);
		// The stored time moves forward by the 20 seconds paid out, so about 5 seconds still
		// count; the range allows for the time the test takes.
		Assert.InRange(Util.GetDiffSeconds(offline.lastCollectTime), 4.5, 6); // the 5 s left count toward the next block
		// raising the offline level banks the gold of the old rate first: 2 more blocks of 2
		offline.lastCollectTime = DateTime.Now.AddSeconds(-20);
		// A free raise of the offline level (type 4) first banks 2 blocks at the old rate, which
		// takes 4 to 8.
		Assert.True(user._extra.GetComp<CompUpgrade>().Evolution(user, 4, true, new S2CEvolutionResponse()));
		Assert.Equal(8, offline.offlineGold);
		offline.lastCollectTime = DateTime.Now.AddSeconds(-20);
		Assert.True(offline.GetOfflineGold(user, new S2COfflineResponse(), true, true)); // (8 + 2 blocks of 3) x 2
		// The doubled claim gives (8 + 2 × 3) × 2 = 28 gold and empties the bank.
		Assert.Equal((28L, 0L), (user._info.Gold, offline.offlineGold));
		Assert.False(offline.GetOfflineGold(user, new S2COfflineResponse(), true)); // nothing more yet
	}

	[Theory]
	[InlineData(0, 0)] // the views of today are used up
	[InlineData(1, 5)] // a new day gives them back
	public void DailyVideoLimitComesBackOnANewDay(int daysAgo, int left)
	{
		LocalUser user = NewUser();
		var offline = user._extra.GetComp<CompOffline>();
		offline.limitWatchTime = 0;
		// FreshOnLogin compares the last view with today: 0 days back keeps the 0, 1 day back
		// restores 5.
		offline.lastGetJewelWatchTime = DateTime.Now.AddDays(-daysAgo);
		offline.FreshOnLogin(user);
		Assert.Equal(left, offline.limitWatchTime);
	}

	[Fact]
	public void ChangeCityNeedsAnotherOpenedCityAndClearingACityOpensTheNextAndItsEggOnce()
	{
		LocalUser user = NewUser();
		var city = user._extra.GetComp<CompCity>();
		// The cases return result 1 for the city already current, 2 for an id with no row and 1
		// for 2002, which is not yet opened.
		foreach (var (id, result) in new[] { (2001, 1), (2999, 2), (2002, 1) }) // already there, no such city, not opened
		{
			var rep = new S2CChangeCityResponse();
			Assert.False(city.ChangeCity(user, id, rep));
			Assert.Equal(result, rep.result);
		}
		// A distance of 99 does not clear 2001, while 100 does; clearing again at 120 must not add
		// a second egg or message, as the last two asserts show.
		city.UnlockCity(user, 2001, 99);
		Assert.False(city.ChangeCity(user, 2002, new S2CChangeCityResponse()));
		city.UnlockCity(user, 2001, 100);
		city.UnlockCity(user, 2001, 120);
		Assert.True(city.ChangeCity(user, 2002, new S2CChangeCityResponse()));
		Assert.Equal(2002, city.curCity);
		Assert.Equal(new[] { 4006 }, user._extra.GetComp<CompEgg>().eggList.ConvertAll(e => e.id));
		Assert.Equal(new[] { (PropertyType.City, 2001), (PropertyType.Egg, 4006) }, user._extra.GetComp<CompMessage>().msgs.ConvertAll(m => (m.proType, m.etcId)));
	}

	[Fact]
	public void CityMapPutsAShortLastRowRightToLeftWithinItsCities()
	{
		PlayerRun.LoadTables();
		var ui = new CityUI();
		// Reflection puts the first 5 map rows into the private list and calls CalcCityIndex for
		// each list place. With rows of 3 the short second row holds cities 3 and 4, shown right
		// to left as 4, 3 and not as 5, 4.
		typeof(CityUI).GetField("citys", ToolsTests.Hidden).SetValue(ui, DataCache.GetTable<TableMap>().GetRange(0, 5));
		var calc = typeof(CityUI).GetMethod("CalcCityIndex", ToolsTests.Hidden);
		var shown = new int[5]; // the city each place of the list shows
		for (int i = 0; i < 5; i++)
			shown[i] = (int)calc.Invoke(ui, new object[] { i });
		Assert.Equal(new[] { 0, 1, 2, 4, 3 }, shown);
	}

	[Theory]
	[InlineData(5, 299, false, 5)]   // within the cool-down
	[InlineData(5, 301, true, 5)]
	[InlineData(0, 301, false, 0)]   // none left today
	[InlineData(0, 172800, true, 5)] // none left on an earlier day: a new day gives them back
	public void CheckCanWatchHoldsTheCoolDownAndTheDailyLimit(int left, int secondsAgo, bool can, int leftAfter)
	{
		// The cool-down is 300 seconds and the daily limit applies separately: 172800 seconds is
		// two days back, so CheckCanWatch also resets the count to 5.
		var data = new ClientData { LimitWatchTime = left, LastWatchTime = DateTime.Now.AddSeconds(-secondsAgo) };
		Assert.Equal((can, leftAfter), (data.CheckCanWatch(), data.LimitWatchTime));
	}

	[Fact]
	public void HelpButtonShowsTheWindowsTipInTheCommonPopup()
	{
		string[] d = Dumps(Run("click MainUI/left_node/btn_egg\nframes 30\nclick EggUI/comBack/btn_help\nframes 10\nui\n"
			+ "click ComPopUI/popFrame/btn_ok\nframes 20\nui\nclick EggUI/comBack/btn_back\nframes 30\nclick MainUI/top_node/btn_build\nframes 30\nui\n",
			Saved((user, extra) => Cities(extra, 2001, 2002))));
		// The help text shows in the shared popup's frame, and OK closes it.
		InOrder(d[1], "ComPopUI [Window]", "popFrame [Label:PopFrame] \"Put an egg into a free slot to hatch it.");
		Assert.DoesNotContain("ComPopUI", d[2]);
		// The city map uses the same back bar with its help button hidden.
		InOrder(d[3], "CityUI [Window]", "comBack [Component:CommonBack]", "help=hide");
	}
}
