using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelbeRio;
using Table;
using UnityEngine;
using Xunit;

// Monsters, feeding and upgrade, shop, eggs and gift, run through the player; then the rules they rest on.
public class MonsterShopEggTests : IDisposable
{
	// a player who has cleared city 2001 (the side buttons of the main screen show)
	const string SaveExtra = @"{'CompBattle':{'gameTotal':3,'finishedTotal':3,'superProgress':0,'damages':{}},
'CompCity':{'curCity':2002,'cityOwns':[{'id':2001,'success':true,'hisDistance':100},{'id':2002,'success':false,'hisDistance':0}]},
'CompReward':{},'CompUpgrade':{'upgrades':{'1':2,'2':1,'3':1,'4':0}},'CompBag':{'items':[]},
'CompMonster':{'curMonster':1001,'monsterOwns':[{'id':1001,'level':1,'feeded':[],'isNew':false}]},
'CompMessage':{'messageId':0,'lastSendId':0,'msgs':[]},
'CompOffline':{'lastCollectTime':'NOW','offlineGold':0,'realRefreshTime':'NOW','lastGetJewelWatchTime':'2020-01-01','lastAccHatchWatchTime':'2020-01-01','limitWatchTime':5},
'CompShop':{'buyGoods':[]},'CompEgg':{'eggList':[],'opendNum':1,'cacheEggId':-1},
'CompGuide':{'guideOver':true,'guideIndex':2,'showLikeTime':0,'showLikePlayNum':0,'guideOffline':true,'guideEgg':true}}";

	// signs in on that save, with the given components replaced, and runs the script
	static string Play(string comps, string script, int diamond = 150)
	{
		string now = DateTime.Now.ToString("s");
		var extra = JObject.Parse(SaveExtra.Replace("NOW", now));
		extra.Merge(JObject.Parse("{" + comps + "}"), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
		var user = new JObject { ["RegisterTime"] = now, ["LoginTime"] = now, ["LoginCount"] = 3, ["LoginDayNum"] = 1, ["RoleName"] = "guest",
			["Gold"] = 500, ["Diamond"] = diamond, ["Extra"] = extra.ToString(Formatting.None) };
		var prefs = new JObject { ["int"] = new JObject(), ["float"] = new JObject(),
			["string"] = new JObject { ["wreckitkaiju_data_keyguest"] = user.ToString(Formatting.None) } };
		string dir = PlayerRun.NewDataDir();
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefs.ToString());
		return PlayerRun.Run(PlayerRun.Login + script, dir);
	}

	// an egg not started, or one running in slot index since ago seconds with left seconds to go
	static string Egg(int id, int index = -1, int ago = 0, int left = 0) => "{'id':" + id + ",'startTime':'" + DateTime.Now.AddSeconds(-ago).ToString("s") +
		"','endTime':'" + DateTime.Now.AddSeconds(left).ToString("s") + "','state':" + (index < 0 ? 0 : 1) + ",'index':" + index + ",'isNew':false,'reduceTime':0}";

	// the window dump following the n-th "ui" command, up to the next command
	static string Dump(string output, int n) => output.Split("> ui\n")[n].Split("\n> ")[0];

	[Fact]
	public void MonsterScreenListsOwnedFirstShowsWhereTheOthersComeFromAndSendsOneToBattle()
	{
		string output = Play("'CompMonster':{'monsterOwns':[{'id':1001,'level':1,'feeded':[],'isNew':false},{'id':1005,'level':2,'feeded':[],'isNew':true}]},'CompEgg':{'eggList':[" + Egg(4006) + "]}",
			"click MainUI/left_node/btn_monster\nframes 30\nui\nclick MonsterUI/bottomList/list/0/list/3\nframes 3\nui\n" +
			"click MonsterUI/bottomList/list/1/list/2\nframes 3\nui\nclick MonsterUI/btn_attack\nframes 30\nui\nclick ShopUI/comBack/btn_back\nframes 30\n" +
			"click MonsterUI/bottomList/list/0/list/2\nframes 3\nui\nclick MonsterUI/btn_attack\nframes 30\nui\nclick EggUI/comBack/btn_back\nframes 30\n" +
			"click MonsterUI/bottomList/list/0/list/1\nframes 3\nclick MonsterUI/btn_attack\nframes 40\nui\nclick MainUI/left_node/btn_monster\nframes 30\nui\n");
		string first = Dump(output, 1);
		Assert.Contains("MonsterUI [Window] state=current", first);
		Assert.Contains("txt_monster_name [Text] \"Rexo\"", first);
		Assert.Contains("starNode [Component:StarNode] star=1", first);
		Assert.Contains("txt_name [Text] \"Giant\"", first);
		int[] order = Array.ConvertAll(new[] { 1001, 1005, 1002, 1003 }, id => first.IndexOf("url=icon/monster/" + id + "\n"));
		Assert.True(order[0] >= 0 && order[0] < order[1] && order[1] < order[2] && order[2] < order[3], first);
		Assert.Contains("state=city", Dump(output, 2));
		Assert.Contains("txt_desc [Text] \"Wreck city No.2 to get its egg\"", Dump(output, 2));
		Assert.Contains("loader_city [Loader] url=icon/city/city_2002", Dump(output, 2));
		Assert.Contains("MonsterUI [Window] state=shop", Dump(output, 3));
		Assert.Contains("ShopUI [Window]", Dump(output, 4));
		Assert.Contains("MonsterUI [Window] state=egg", Dump(output, 5));
		Assert.Contains("icon [Loader] url=icon/eggBig/4006", Dump(output, 5));
		Assert.Contains("EggUI [Window]", Dump(output, 6));
		Assert.StartsWith("MainUI [Window]", Dump(output, 7));
		Assert.Contains("MonsterUI [Window] state=current", Dump(output, 8));
		Assert.Contains("txt_monster_name [Text] \"Puddle\"", Dump(output, 8));
		Assert.Contains("starNode [Component:StarNode] star=2", Dump(output, 8));
	}

	[Fact]
	public void ShareOpensTheSharePageAndTheEggIsGrantedWhenTheMainScreenShows()
	{
		string output = Play("", "click MainUI/left_node/btn_monster\nframes 30\nclick MonsterUI/bottomList/list/2/list/0\nframes 3\nui\n" +
			"click MonsterUI/btn_share\nframes 5\nclick MonsterUI/comBack/btn_back\nframes 40\nclick MainUI/left_node/btn_egg\nframes 30\nui\n");
		Assert.Contains("MonsterUI [Window] state=fb", Dump(output, 1));
		int share = output.IndexOf("[device] com.common.utils.Util.OpenUrl https://www.facebook.com/example.game");
		int back = output.IndexOf("> click MonsterUI/comBack/btn_back");
		int granted = output.IndexOf("获取新怪兽蛋：4008");
		Assert.True(share > 0 && share < back && back < granted, output);
		Assert.Contains("icon [Loader] url=icon/egg/4008", Dump(output, 2));
	}

	[Fact]
	public void UpgradeFeedsAnOwnedFoodComposesAnotherAndLevelsUp()
	{
		string output = Play("'CompMonster':{'monsterOwns':[{'id':1001,'level':3,'feeded':[],'isNew':false}]},'CompBag':{'items':[{'id':3001,'num':3},{'id':3002,'num':1},{'id':3004,'num':1}]}",
			"click MainUI/right_node/btn_upgrade\nframes 30\nui\nclick UpgradeUI/material2\nframes 10\nui\nclick FoodInfo/btn_feed\nframes 40\n" +
			"click UpgradeUI/material1\nframes 10\nui\nclick PropSynthesis/btn_produce\nframes 10\nui\nclick FoodInfo/btn_feed\nframes 40\nui\n" +
			"click UpgradeUI/upgrade\nframes 60\nui\n");
		string first = Dump(output, 1);
		Assert.Contains("UpgradeUI [Window] upgrade=feed", first);
		Assert.Contains("starNode [Component:StarNode] star=3", first);
		Assert.Contains("material1 [Button:ItemCell] state=compose num=hide color=normal\n    icon [Loader] url=icon/item/3007", first);
		Assert.Contains("material2 [Button:ItemCell] state=feed num=hide color=normal\n    icon [Loader] url=icon/item/3004", first);
		Assert.Contains("FoodInfo [Window] c1=feed", Dump(output, 2));
		Assert.Contains("txt_foodId [Text] \"Mushroom\"", Dump(output, 2));
		string compose = Dump(output, 3);
		Assert.Contains("PropSynthesis [Window] status=two", compose);
		Assert.Contains("material2 [Button:ItemCell] state=fed", compose);
		Assert.Contains("n1 [Button:ItemCell] state=fed num=show color=normal\n    icon [Loader] url=icon/item/3001\n    txt_own [Text] \"3\"\n    txt_need [Text] \"2\"", compose);
		Assert.Contains("合成成功，显示喂食界面", output);
		Assert.Contains("txt_foodId [Text] \"Fish Burger\"", Dump(output, 4));
		Assert.Contains("UpgradeUI [Window] upgrade=can", Dump(output, 5));
		string after = Dump(output, 6);
		Assert.Contains("starNode [Component:StarNode] star=4", after);
		Assert.Contains("material1 [Button:ItemCell] state=gray num=hide color=normal\n    icon [Loader] url=icon/item/3005", after);
	}

	[Fact]
	public void FoodSourceCellsOpenTheGiftGoToTheCurrentCityOrChangeTheCity()
	{
		// gift packs hold foods of cities 2003..2006 (3004, 3005, 3006): one of them is always in the pack, the others' cells are locked
		string output = Play("'CompMonster':{'monsterOwns':[{'id':1001,'level':2,'feeded':[],'isNew':false},{'id':1003,'level':2,'feeded':[],'isNew':false},{'id':1006,'level':1,'feeded':[],'isNew':false}]}",
			"click MainUI/right_node/btn_upgrade\nframes 30\nclick UpgradeUI/bottomList/list/0/list/1\nframes 5\n" +
			"click UpgradeUI/material1\nframes 5\nui\nclick FoodSource/list_city/0\nclick FoodSource/btn_close\nframes 5\n" +
			"click UpgradeUI/material2\nframes 5\nui\nclick FoodSource/list_city/0\nclick FoodSource/btn_close\nframes 5\n" +
			"click UpgradeUI/bottomList/list/0/list/2\nframes 5\nclick UpgradeUI/material1\nframes 5\nui\nclick FoodSource/list_city/0\nclick FoodSource/btn_close\nframes 10\nui\n" +
			"click GiftUI/popFrame/btn_close\nclick UpgradeUI/bottomList/list/0/list/0\nframes 5\nclick UpgradeUI/material2\nframes 5\nui\nclick FoodSource/list_city/0\nframes 40\nui\n" +
			"click MainUI/right_node/btn_upgrade\nframes 30\nclick UpgradeUI/material1\nframes 5\nui\nclick FoodSource/list_city/0\nframes 40\nui\n");
		string gift = Dump(output, 4);
		Assert.Contains("GiftUI [Window]", gift);
		var foods = new Dictionary<int, int> { [3004] = 1, [3005] = 2, [3006] = 3 };
		foreach (var food in foods)
		{
			string source = Dump(output, food.Value);
			Assert.Contains("txt_foodID", source);
			Assert.Equal(gift.Contains("url=icon/item/" + food.Key), source.Contains("url=icon/gift/icon_gift"));
		}
		Assert.Matches("\"2\"( selected)? open=open\n      icon \\[Loader\\] url=icon/city/unlock_2002", Dump(output, 5));
		Assert.Contains("\"4\" open=lock", Dump(output, 5));
		Assert.StartsWith("MainUI [Window]", Dump(output, 6));
		Assert.Contains("url=icon/city/head_2002", Dump(output, 6));
		Assert.Matches("\"1\"( selected)? open=open\n      icon \\[Loader\\] url=icon/city/unlock_2001", Dump(output, 7));
		Assert.StartsWith("MainUI [Window]", Dump(output, 8));
		Assert.Contains("url=icon/city/head_2001", Dump(output, 8));
	}

	[Fact]
	public void ShopSellsAnEggPackOnceAndTheGoldPackAgainUntilTheDiamondsRunOut()
	{
		string output = Play("", "click MainUI/right_node/btn_shop\nframes 30\nui\nclick ShopUI/item_1/title\nframes 5\n" +
			"click ShopUI/item_3/title\nframes 5\nclick ShopUI/item_3/title\nframes 5\nui\nclick ShopUI/item_3/title\nframes 10\nui\n", 200);
		string first = Dump(output, 1);
		Assert.Contains("item_1 [Label:ShopItem] \"100\" type=egg buyState=sale\n    loader_egg [Loader] url=icon/egg/4005", first);
		Assert.Contains("item_3 [Label:ShopItem] \"50\" type=gold buyState=sale\n    txt_gold [Text] \"250\"", first);
		Assert.Contains("获取新怪兽蛋：4005", output);
		string bought = Dump(output, 2);
		Assert.Contains("item_1 [Label:ShopItem] \"100\" type=egg buyState=bought", bought);
		Assert.Contains("btn_gold [Button] \"1K\"", bought);
		Assert.Contains("btn_diamond [Button] \"0\"", bought);
		Assert.DoesNotContain("WatchVedio [Window]", bought);
		Assert.Contains("WatchVedio [Window]", Dump(output, 3));
		Assert.Contains("btn_gold [Button] \"1K\"", Dump(output, 3));
	}

	[Fact]
	public void EggsIncubateCountDownSpeedUpHatchAndOpenMoreSlots()
	{
		string output = Play("'CompEgg':{'eggList':[" + Egg(4009, 0, 4000, 3200) + "," + Egg(4002) + "," + Egg(4006) + "]}",
			"click MainUI/left_node/btn_egg\nframes 30\nui\nclick EggUI/list/0/list/1/btn_incubate\nframes 10\nui\n" +
			"click EggUI/add_container_left\nwait 4\nclick EggUI/list/0/list/1/btn_incubate\nframes 10\nui\n" +
			"click EggUI/eggContainer_1/btn_speed_up\nwait 5\nui\nclick EggUI/add_container_right\nwait 4\nclick EggUI/list/1/list/0/btn_incubate\nframes 10\nui\n" +
			"sleep 6\nui\nclick EggUI/eggContainer_2/btn_finish\nframes 40\nui\n");
		string first = Dump(output, 1);
		Assert.Contains("EggUI [Window] containerState=one list_state=eggs", first);
		Assert.Matches("eggContainer_0 \\[Component:EggContainer\\] state=running\n    egg_loader \\[Loader\\] url=icon/eggBig/4009\n    title \\[Text\\] \"5\\d:\\d\\d\"", first);
		Assert.Contains("位置已满", output);
		string two = Dump(output, 3);
		Assert.Contains("containerState=two", two);
		Assert.Matches("eggContainer_1 \\[Component:EggContainer\\] state=running\n    egg_loader \\[Loader\\] url=icon/eggBig/4002\n    title \\[Text\\] \"0(8:00:00|7:59:5)", two);
		Assert.Contains("FireBase统计 记录看视频位置：Speed", output);
		Assert.Contains("eggContainer_1 [Component:EggContainer] state=cd\n    egg_loader [Loader] url=icon/eggBig/4002\n    title [Text] \"03:59:", Dump(output, 4));
		string three = Dump(output, 5);
		Assert.Contains("containerState=three", three);
		Assert.DoesNotContain("add_container", three);
		Assert.Contains("eggContainer_2 [Component:EggContainer] state=cd\n    egg_loader [Loader] url=icon/eggBig/4006", three);
		Assert.Contains("eggContainer_2 [Component:EggContainer] state=finish", Dump(output, 6));
		Assert.Contains("获取新怪兽：1002", output);
		Assert.Contains("GetItemSimple [Window]", Dump(output, 7));
		Assert.Contains("eggContainer_2 [Component:EggContainer] state=empty", Dump(output, 7));
	}

	[Fact]
	public void GiftPackIsClaimedThroughAVideo()
	{
		string output = Play("", "click MainUI/right_node/btn_gift\nframes 30\nui\nclick GiftUI/btn_go\nwait 5\nui\n");
		string pack = Dump(output, 1);
		Assert.Contains("item_0 [Label:GiftItem] \"x250\"\n    icon [Loader] url=ui://Common/icon_gold", pack);
		Assert.Matches("item_1 \\[Label:GiftItem\\] \"x1\"\n    icon \\[Loader\\] url=icon/item/300[456]", pack);
		Assert.Contains("[Ads] rewarded video closed, watched to the end", output);
		string after = Dump(output, 2);
		Assert.DoesNotContain("GiftUI", after);
		Assert.Contains("btn_gold [Button] \"750\"", after);
		Assert.DoesNotContain("btn_gift", after);
		Assert.Contains("获取新道具：300", output);
	}

	// ---- the rules, called directly on a fresh save ----

	readonly string dir;
	readonly LocalUser user;

	public MonsterShopEggTests()
	{
		dir = PlayerRun.NewDataDir();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		EngineLoop.Reset();
		for (var load = DataCache.Init(); load.MoveNext();) { }
		user = new LocalUser("rules", "");
	}

	public void Dispose() => Directory.Delete(dir, true);

	T Comp<T>() where T : IUserComp => user._extra.GetComp<T>();

	[Theory]
	[InlineData(1002, 0, 3001, 1, "尚未拥有该怪兽")]
	[InlineData(1001, 1, 3001, 1, "喂食位置不合法")]
	[InlineData(1001, 0, 3002, 10003, "道具不足")]
	public void FeedingIsRefusedForAMonsterNotOwnedAWrongSlotOrAMissingFood(int monster, int slot, int item, int code, string msg)
	{
		Comp<CompBag>().AddItem(item, 1);
		var rep = new NetMessageBase();
		Assert.False(Comp<CompMonster>().FeedMonster(user, monster, slot, rep));
		Assert.Equal((code, msg), (rep.result, rep.errMsg));
		Assert.True(Comp<CompBag>().HaveItem(item, 1));
	}

	[Fact]
	public void FeedingEverySlotLetsTheMonsterLevelUpToSix()
	{
		var monsters = Comp<CompMonster>();
		var info = monsters.GetMonsterInfo(1001);
		var rep = new NetMessageBase();
		Assert.False(monsters.UpgradeMonster(user, 1001, rep));
		Assert.Equal("条件不满足", rep.errMsg);
		for (int level = 1; level < GameCfg.MONSTER_MAX_LEVEL; level++)
		{
			int[] foods = MonsterControl.GetUpgradeCost(1001, level);
			for (int i = 0; i < foods.Length; i++)
			{
				Comp<CompBag>().AddItem(foods[i], 1);
				Assert.True(monsters.FeedMonster(user, 1001, i, new NetMessageBase()));
				Assert.False(Comp<CompBag>().HaveItem(foods[i], 1));
			}
			Assert.False(monsters.FeedMonster(user, 1001, 0, rep));
			Assert.Equal("该位置已喂食", rep.errMsg);
			Assert.True(monsters.UpgradeMonster(user, 1001, new NetMessageBase()));
			Assert.Equal(level + 1, info.level);
			Assert.Equal(level + 1 < GameCfg.MONSTER_MAX_LEVEL ? 0 : foods.Length, info.feeded.Count);
		}
		Assert.False(monsters.UpgradeMonster(user, 1001, rep));
		Assert.False(monsters.FeedMonster(user, 1001, 0, new NetMessageBase()));
		Assert.Equal("怪兽已满级", rep.errMsg);
	}

	[Fact]
	public void ComposingTakesTheMaterialsOnlyWhenAllAreThere()
	{
		var bag = Comp<CompBag>();
		bag.AddItem(3001, 2);
		var rep = new NetMessageBase();
		Assert.False(bag.ComposeItem(user, 3007, rep));
		Assert.Equal(10003, rep.result);
		Assert.True(bag.HaveItem(3001, 2));
		bag.AddItem(3002, 1);
		bag.AddItem(3001, 1);
		Assert.True(bag.ComposeItem(user, 3007, new NetMessageBase()));
		Assert.True(bag.HaveItem(3007, 1));
		Assert.True(bag.HaveItem(3001, 1) && !bag.HaveItem(3001, 2) && !bag.HaveItem(3002, 1));
	}

	[Fact]
	public void ShopSellsEggsOnceGoldRepeatedlyAndStopsWithoutDiamonds()
	{
		var shop = Comp<CompShop>();
		user._info.Diamond = 200;
		var rep = new NetMessageBase();
		Assert.True(shop.BuyGoods(user, 1, new NetMessageBase()));
		Assert.Contains(Comp<CompEgg>().eggList, e => e.id == 4005);
		Assert.False(shop.BuyGoods(user, 1, rep));
		Assert.Equal(1, rep.result);
		Assert.True(shop.BuyGoods(user, 3, new NetMessageBase()));
		Assert.True(shop.BuyGoods(user, 3, new NetMessageBase()));
		Assert.Equal((0L, 2L * ShopControl.CalRewardGold(0, 0)), (user._info.Diamond, user._info.Gold));
		Assert.False(shop.BuyGoods(user, 2, rep));
		Assert.Equal(10004, rep.result);
		Assert.DoesNotContain(Comp<CompEgg>().eggList, e => e.id == 4007);
	}

	[Fact]
	public void EggsFillTheOpenSlotsUpToThreeSpeedUpAndHatchTheirMonster()
	{
		var eggs = Comp<CompEgg>();
		foreach (int id in new[] { 4001, 4002, 4003, 4004 })
			eggs.UnlockEgg(user, id, DataChangeReason.GM);
		var rep = new NetMessageBase();
		Assert.True(eggs.OpeEgg(user, 4001, (int)EggOpeType.Start, rep));
		Assert.False(eggs.OpeEgg(user, 4002, (int)EggOpeType.Start, rep));
		Assert.Equal("位置已满", rep.errMsg);
		Assert.True(eggs.OpeEgg(user, 0, (int)EggOpeType.OpenPos, new NetMessageBase()));
		Assert.True(eggs.OpeEgg(user, 0, (int)EggOpeType.OpenPos, new NetMessageBase()));
		Assert.False(eggs.OpeEgg(user, 0, (int)EggOpeType.OpenPos, rep));
		Assert.Equal((3, "槽位已满"), (eggs.opendNum, rep.errMsg));
		foreach (int id in new[] { 4002, 4003 })
			Assert.True(eggs.OpeEgg(user, id, (int)EggOpeType.Start, new NetMessageBase()));
		Assert.False(eggs.OpeEgg(user, 4004, (int)EggOpeType.Start, new NetMessageBase()));
		Assert.Equal(new[] { 0, 1, 2, -1 }, eggs.eggList.ConvertAll(e => e.index).ToArray());
		Assert.False(eggs.OpeEgg(user, 4002, (int)EggOpeType.Start, rep));
		Assert.Equal("已经在孵化中", rep.errMsg);
		Assert.True(eggs.OpeEgg(user, 4001, (int)EggOpeType.Speed, new NetMessageBase()));
		Assert.True(eggs.OpeEgg(user, 4002, (int)EggOpeType.Speed, new NetMessageBase()));
		Assert.Equal(new[] { EggState.Finish, EggState.Running }, new[] { eggs.eggList[0].state, eggs.eggList[1].state });
		Assert.Equal(GameCfg.WATCH_REDUCE_TIME, (long)(eggs.eggList[1].startTime.AddSeconds(28800) - eggs.eggList[1].endTime).TotalSeconds);
		Assert.True(eggs.OpeEgg(user, 4001, (int)EggOpeType.Finish, new NetMessageBase()));
		Assert.NotNull(Comp<CompMonster>().GetMonsterInfo(1003));
		Assert.DoesNotContain(eggs.eggList, e => e.id == 4001);
	}

	[Fact]
	public void ASharedEggIsKeptUntilItsRewardIsClaimed()
	{
		var eggs = Comp<CompEgg>();
		Assert.True(eggs.OpeEgg(user, 4008, (int)EggOpeType.Share, new NetMessageBase()));
		Assert.Equal(4008, eggs.cacheEggId);
		Assert.Empty(eggs.eggList);
		string etc = "";
		var list = new List<RewardInfo>();
		Assert.True(Comp<CompReward>().RecieveReward(user, RecieveRewardType.ShareEgg, ref etc, ref list, new NetMessageBase()));
		Assert.Equal((-1, 4008), (eggs.cacheEggId, eggs.eggList[0].id));
	}

	[Fact]
	public void GiftPackHoldsGoldAndTwoTableItemsAndComesBackEveryThreeBattles()
	{
		var rewards = Comp<CompReward>();
		var seen = new HashSet<int>();
		for (int i = 0; i < 200; i++)
			foreach (var gift in LotteryControl.RandomGiftList())
			{
				var row = DataCache.GetTableData<TableGift>(t => t.item == gift.value);
				Assert.Equal((RewardType.Item, row.num), (gift.type, gift.num));
				seen.Add(row.id);
			}
		Assert.Equal(DataCache.GetTable<TableGift>().Count, seen.Count);
		var list = new List<RewardInfo>();
		bool isNew = false;
		Assert.True(rewards.CheckGiftList(user, ref list, ref isNew) && isNew);
		Assert.Equal((3, RewardType.Gold, ShopControl.CalRewardGold(0, 0)), (list.Count, list[0].type, list[0].num));
		string etc = "";
		Assert.True(rewards.RecieveReward(user, RecieveRewardType.Gift, ref etc, ref list, new NetMessageBase()));
		for (int battle = 0; battle < GameCfg.GIFT_REFRESH_NUM; battle++)
		{
			list = new List<RewardInfo>();
			Assert.False(rewards.CheckGiftList(user, ref list, ref isNew));
			rewards.AddRefreshCount();
		}
		Assert.True(rewards.CheckGiftList(user, ref list, ref isNew));
	}
}
