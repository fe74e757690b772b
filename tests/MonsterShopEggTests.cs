/*
 * Runs the monster, upgrade, shop, egg and gift screens through PlayerRun scripts on a save past
 * city 2001, then checks the same rules by calling a LocalUser's components directly. Play merges
 * SaveExtra and then a test's component JSON into the save, with arrays replaced rather than
 * appended, sets 500 gold and the given diamonds, and turns ';' into newlines. Mon, Owns and Egg
 * build JSON fragments in Newtonsoft's single-quote syntax. xUnit builds a new instance for each
 * test, so every rule test gets its own directory and a fresh user created in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelbeRio;
using Table;
using UnityEngine;
using Xunit;
using static PlayerRun;

// Monsters, feeding and upgrade, shop, eggs and gift, run through the player; then the rules they rest on.
public class MonsterShopEggTests : IDisposable
{
	// a player who has cleared city 2001 (the side buttons of the main screen show), the guide done
	const string SaveExtra = @"{'CompBattle':{'gameTotal':3,'finishedTotal':3},
'CompCity':{'curCity':2002,'cityOwns':[{'id':2001,'success':true,'hisDistance':100},{'id':2002,'success':false,'hisDistance':0}]},
'CompUpgrade':{'upgrades':{'1':2,'2':1,'3':1}},'CompGuide':{'guideOver':true,'guideIndex':2,'guideOffline':true,'guideEgg':true}}";

	// signs in on that save, with the given components replaced, and runs the script (commands split by ';')
	static string Play(string comps, string script, int diamond = 150)
	{
		// The test's components are merged last, so they override SaveExtra; an empty string
		// becomes "{}" and changes nothing.
		string dir = Saved((user, extra) =>
		{
			user["Gold"] = 500;
			user["Diamond"] = diamond;
			foreach (string change in new[] { SaveExtra, "{" + comps + "}" })
				extra.Merge(JObject.Parse(change), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
		});
		return Run(Login + script.Replace(";", "\n") + "\n", dir);
	}

	static string Mon(int id, int level) => "{'id':" + id + ",'level':" + level + ",'feeded':[],'isNew':false}";

	static string Owns(params string[] monsters) => "'CompMonster':{'monsterOwns':[" + string.Join(",", monsters) + "]}";

	// an egg not started, or one running in slot index since ago seconds with left seconds to go
	static string Egg(int id, int index = -1, int ago = 0, int left = 0) => "{'id':" + id + ",'startTime':'" + DateTime.Now.AddSeconds(-ago).ToString("s") +
		"','endTime':'" + DateTime.Now.AddSeconds(left).ToString("s") + "','state':" + (index < 0 ? 0 : 1) + ",'index':" + index + ",'isNew':false,'reduceTime':0}";

	static void Has(string text, params string[] parts)
	{
		// Unlike InOrder in the main-screen tests, each part may appear anywhere in the text.
		foreach (string part in parts)
			Assert.Contains(part, text);
	}

	[Fact]
	public void MonsterScreenListsOwnedFirstShowsWhereTheOthersComeFromAndSendsOneToBattle()
	{
		string o = Play(Owns(Mon(1001, 1), Mon(1005, 2)) + ",'CompEgg':{'eggList':[" + Egg(4006) + "]}",
			"click MainUI/left_node/btn_monster;frames 30;ui;click MonsterUI/bottomList/list/0/list/3;frames 3;ui;" +
			"click MonsterUI/bottomList/list/1/list/2;frames 3;ui;click MonsterUI/btn_attack;frames 30;ui;click ShopUI/comBack/btn_back;frames 30;" +
			"click MonsterUI/bottomList/list/0/list/2;frames 3;ui;click MonsterUI/btn_attack;frames 30;ui;click EggUI/comBack/btn_back;frames 30;" +
			"click MonsterUI/bottomList/list/0/list/1;frames 3;click MonsterUI/btn_attack;frames 40;ui;click MainUI/left_node/btn_monster;frames 30;ui;" +
			"click MonsterUI/btn_upgrade;frames 30;ui");
		string[] d = Dumps(o);
		string first = d[1];
		Has(first, "MonsterUI [Window] state=current", "txt_monster_name [Text] \"Rexo\"", "star=1", "txt_name [Text] \"Giant\"");
		// The trailing newline pins each id exactly, so 1001 cannot match inside a longer id;
		// owned monsters 1001 and 1005 must come before the unowned 1002 and 1003.
		int[] at = Array.ConvertAll(new[] { 1001, 1005, 1002, 1003 }, id => first.IndexOf("url=icon/monster/" + id + "\n"));
		Assert.True(at[0] >= 0 && at[0] < at[1] && at[1] < at[2] && at[2] < at[3], first);
		// An unowned monster from a city names the city that drops its egg; the later clicks show
		// the shop and egg sources, whose Attack buttons open the shop and the egg screen.
		Has(d[2], "state=city", "txt_desc [Text] \"Wreck city No.2 to get its egg\"", "loader_city [Loader] url=icon/city/city_2002");
		Has(d[3], "MonsterUI [Window] state=shop");
		Has(d[4], "ShopUI [Window]");
		Has(d[5], "MonsterUI [Window] state=egg", "icon [Loader] url=icon/eggBig/4006");
		Has(d[6], "EggUI [Window]");
		Assert.StartsWith("MainUI [Window]", d[7]);
		// After sending the owned level-2 monster out and reopening the screen, it is current, and
		// its level shows as two stars.
		Has(d[8], "MonsterUI [Window] state=current", "txt_monster_name [Text] \"Puddle\"", "star=2");
		Has(d[9], "UpgradeUI [Window]", "  txt_name [Text] \"Puddle\"", "star=2");
	}

	[Fact]
	public void ShareOpensTheSharePageAndTheEggIsGrantedWhenTheMainScreenShows()
	{
		string o = Play("", "click MainUI/left_node/btn_monster;frames 30;click MonsterUI/bottomList/list/2/list/0;frames 3;ui;" +
			"click MonsterUI/btn_share;frames 5;click MonsterUI/comBack/btn_back;frames 40;click MainUI/left_node/btn_egg;frames 30;ui");
		string[] d = Dumps(o);
		Has(d[1], "MonsterUI [Window] state=fb");
		int share = o.IndexOf("[device] com.common.utils.Util.OpenUrl https://www.facebook.com/example.game");
		int back = o.IndexOf("> click MonsterUI/comBack/btn_back");
		// The share page opens before the back click, and the egg 4008 is granted only after it,
		// once the main screen shows.
		Assert.True(share > 0 && share < back && back < o.IndexOf("获取新怪兽蛋：4008"), o);
		Has(d[2], "icon [Loader] url=icon/egg/4008");
	}

	[Fact]
	public void UpgradeFeedsAnOwnedFoodComposesAnotherAndLevelsUp()
	{
		// The bag holds 3 of 3001, 1 of 3002 and 1 of 3004 for a level-3 monster.
		string o = Play(Owns(Mon(1001, 3)) + ",'CompBag':{'items':[{'id':3001,'num':3},{'id':3002,'num':1},{'id':3004,'num':1}]}",
			"click MainUI/right_node/btn_upgrade;frames 30;ui;click UpgradeUI/material2;frames 10;ui;click FoodInfo/btn_feed;frames 40;" +
			"click UpgradeUI/material1;frames 10;ui;click PropSynthesis/btn_produce;frames 10;ui;click FoodInfo/btn_feed;frames 40;click UpgradeUI/material1;frames 10;ui;" +
			"click UpgradeUI/upgrade;frames 60;ui");
		string[] d = Dumps(o);
		Has(d[1], "UpgradeUI [Window] upgrade=feed", "star=3", "state=compose num=hide color=normal\n    icon [Loader] url=icon/item/3007",
			"state=feed num=hide color=normal\n    icon [Loader] url=icon/item/3004");
		Has(d[2], "FoodInfo [Window] c1=feed", "txt_foodId [Text] \"Mushroom\"");
		// The recipe needs 2 of the 3 owned 3001; producing it turns the compose slot into the
		// feed window for the new food.
		Has(d[3], "PropSynthesis [Window] status=two", "material2 [Button:ItemCell] state=fed", "url=icon/item/3001\n    txt_own [Text] \"3\"\n    txt_need [Text] \"2\"");
		Has(d[4], "FoodInfo [Window] c1=feed", "txt_foodId [Text] \"Fish Burger\"");
		Has(d[5], "FoodInfo [Window] c1=fed", "UpgradeUI [Window] upgrade=can"); // slot 0 fed
		// Both slots are fed, so the upgrade raises the monster to 4 stars, and the next level's
		// food 3005 is shown grayed out.
		Has(d[6], "star=4", "state=gray num=hide color=normal\n    icon [Loader] url=icon/item/3005");
	}

	[Fact]
	public void FoodSourceCellsOpenTheGiftGoToTheCurrentCityOrChangeTheCity()
	{
		// gift packs hold foods of cities 2003..2006 (3004, 3005, 3006): one of them is always in the pack, the others' cells are locked
		string close = "click FoodSource/list_city/0;click FoodSource/btn_close;frames 5;";
		string o = Play(Owns(Mon(1001, 2), Mon(1003, 2), Mon(1006, 1)),
			"click MainUI/right_node/btn_upgrade;frames 30;click UpgradeUI/bottomList/list/0/list/1;frames 5;click UpgradeUI/material1;frames 5;ui;" + close +
			"click UpgradeUI/material2;frames 5;ui;" + close + "click UpgradeUI/bottomList/list/0/list/2;frames 5;click UpgradeUI/material1;frames 5;ui;" + close +
			"frames 5;ui;click GiftUI/popFrame/btn_close;click UpgradeUI/bottomList/list/0/list/0;frames 5;click UpgradeUI/material2;frames 5;ui;" +
			"click FoodSource/list_city/0;frames 40;ui;click MainUI/right_node/btn_upgrade;frames 30;click UpgradeUI/material1;frames 5;ui;click FoodSource/list_city/0;frames 40;ui");
		string[] d = Dumps(o);
		// Keeps only the part of the dump above UpgradeUI, so the icons checked are those of the
		// gift alone.
		string gift = d[4].Split("UpgradeUI [Window]")[0];
		Has(gift, "GiftUI [Window]");
		foreach (var food in new Dictionary<int, int> { [3004] = 1, [3005] = 2, [3006] = 3 })
		{
			Has(d[food.Value], "txt_foodID", "n2 [Button]\n    icon [Loader] url=icon/item/" + food.Key);
			// A food's source list shows the gift cell exactly when the gift pack contains that
			// food.
			Assert.Equal(gift.Contains("url=icon/item/" + food.Key), d[food.Value].Contains("url=icon/gift/icon_gift"));
		}
		// The first cell of the 3005 list leads to the current city 2002 and returns to the main
		// screen there; for 3004, reached after reopening, it changes the city to 2001.
		Assert.Matches("\"2\"( selected)? open=open\n      icon \\[Loader\\] url=icon/city/unlock_2002", d[5]);
		Has(d[5], "\"4\" open=lock");
		Assert.StartsWith("MainUI [Window]", d[6]);
		Has(d[6], "url=icon/city/head_2002");
		Assert.StartsWith("MainUI [Window]", d[8]);
		Has(d[8], "url=icon/city/head_2001");
	}

	[Fact]
	public void ShopSellsAnEggPackOnceAndTheGoldPackAgainUntilTheDiamondsRunOut()
	{
		string o = Play("", "click MainUI/right_node/btn_shop;frames 30;ui;click ShopUI/item_1/title;frames 5;" +
			"click ShopUI/item_3/title;frames 5;click ShopUI/item_3/title;frames 5;ui;click ShopUI/item_3/title;frames 10;ui", 200);
		string[] d = Dumps(o);
		Has(d[1], "\"100\" type=egg buyState=sale\n    loader_egg [Loader] url=icon/egg/4005", "\"50\" type=gold buyState=sale\n    txt_gold [Text] \"250\"");
		Has(o, "获取新怪兽蛋：4005");
		// After the egg and two gold packs, 100 + 50 + 50 spends all 200 diamonds and 500 + 250 +
		// 250 gives 1K gold; the egg pack reads as bought.
		Has(d[2], "\"100\" type=egg buyState=bought", "btn_gold [Button] \"1K\"", "btn_diamond [Button] \"0\"");
		Assert.DoesNotContain("WatchVedio [Window]", d[2]);
		// A third gold pack without diamonds opens the video window and leaves the gold at 1K.
		Has(d[3], "WatchVedio [Window]", "btn_gold [Button] \"1K\"");
	}

	[Fact]
	public void EggsIncubateCountDownSpeedUpHatchAndOpenMoreSlots()
	{
		string o = Play("'CompEgg':{'eggList':[" + Egg(4009, 0, 4000, 3200) + "," + Egg(4002) + "," + Egg(4006) + "]}",
			"click MainUI/left_node/btn_egg;frames 30;ui;click EggUI/list/0/list/1/btn_incubate;frames 10;ui;" +
			"click EggUI/add_container_left;wait 4;click EggUI/list/0/list/1/btn_incubate;frames 10;ui;" +
			"click EggUI/eggContainer_1/btn_speed_up;wait 5;ui;click EggUI/add_container_right;wait 4;click EggUI/list/1/list/0/btn_incubate;frames 10;ui;" +
			"sleep 6;ui;click EggUI/eggContainer_2/btn_finish;frames 40;ui");
		string[] d = Dumps(o);
		Has(d[1], "EggUI [Window] containerState=one list_state=eggs");
		Assert.Matches("eggContainer_0 \\[Component:EggContainer\\] state=running\n    egg_loader \\[Loader\\] url=icon/eggBig/4009\n    title \\[Text\\] \"5\\d:\\d\\d\"", d[1]);
		Has(o, "位置已满", "FireBase统计 记录看视频位置：Speed", "获取新怪兽：1002");
		Has(d[3], "containerState=two");
		// The new egg's 8 hours may already show a second less, hence the two accepted forms.
		Assert.Matches("eggContainer_1 \\[Component:EggContainer\\] state=running\n    egg_loader \\[Loader\\] url=icon/eggBig/4002\n    title \\[Text\\] \"0(8:00:00|7:59:5)", d[3]);
		// After the speed-up video the slot switches to cool-down with under 4 hours left.
		Has(d[4], "eggContainer_1 [Component:EggContainer] state=cd\n    egg_loader [Loader] url=icon/eggBig/4002\n    title [Text] \"03:59:");
		Has(d[5], "containerState=three", "eggContainer_2 [Component:EggContainer] state=cd\n    egg_loader [Loader] url=icon/eggBig/4006");
		Assert.DoesNotContain("add_container", d[5]);
		// The third egg finishes within the 6-second sleep, and collecting it empties its slot.
		Has(d[6], "eggContainer_2 [Component:EggContainer] state=finish");
		Has(d[7], "GetItemSimple [Window]", "eggContainer_2 [Component:EggContainer] state=empty");
	}

	[Fact]
	public void GiftPackIsClaimedThroughAVideo()
	{
		string o = Play("", "click MainUI/right_node/btn_gift;frames 30;click GiftUI/popFrame/btn_close;click MainUI/right_node/btn_shop;frames 30;" +
			"click ShopUI/comBack/btn_back;frames 40;click MainUI/right_node/btn_gift;frames 30;ui;click GiftUI/btn_go;wait 5;ui"); // still there once closed
		string[] d = Dumps(o);
		Has(d[1], "item_0 [Label:GiftItem] \"x250\"\n    icon [Loader] url=ui://Common/icon_gold");
		Assert.Matches("item_1 \\[Label:GiftItem\\] \"x1\"\n    icon \\[Loader\\] url=icon/item/300[456]", d[1]);
		Has(o, "[Ads] rewarded video closed, watched to the end", "获取新道具：300");
		// The video grants the 250 gold (500 + 250 = 750) and one of the foods; the gift window
		// and its button are then gone.
		Has(d[2], "btn_gold [Button] \"750\"");
		Assert.DoesNotContain("GiftUI", d[2]);
		Assert.DoesNotContain("btn_gift", d[2]);
	}

	// ---- the rules, called directly on a fresh save ----

	readonly string dir = InProcess();
	readonly LocalUser user;

	/// <summary>
	/// The dir initializer runs before this body, so InProcess is set up before the tables load and
	/// the user is created.
	/// </summary>
	public MonsterShopEggTests()
	{
		LoadTables();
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
		// The item only puts food in the bag; FeedMonster chooses the food from the slot, so in
		// the last case the bag holds 3002 but not the slot's food, hence 10003.
		Comp<CompBag>().AddItem(item, 1);
		var rep = new NetMessageBase();
		Assert.False(Comp<CompMonster>().FeedMonster(user, monster, slot, rep));
		Assert.Equal((code, msg), (rep.result, rep.errMsg));
		// A refusal takes nothing from the bag.
		Assert.True(Comp<CompBag>().HaveItem(item, 1));
	}

	[Fact]
	public void FeedingEverySlotLetsTheMonsterLevelUpToSix()
	{
		var monsters = Comp<CompMonster>();
		var info = monsters.GetMonsterInfo(1001);
		var rep = new NetMessageBase();
		// A monster with unfed slots cannot upgrade.
		Assert.False(monsters.UpgradeMonster(user, 1001, rep));
		Assert.Equal("条件不满足", rep.errMsg);
		for (int level = 1; level < GameCfg.MONSTER_MAX_LEVEL; level++)
		{
			int[] foods = MonsterControl.GetUpgradeCost(1001, level);
			for (int i = 0; i < foods.Length; i++)
			{
				Comp<CompBag>().AddItem(foods[i], 1);
				Assert.True(monsters.FeedMonster(user, 1001, i, new NetMessageBase()));
				// Each feed uses up exactly the one food that was added.
				Assert.False(Comp<CompBag>().HaveItem(foods[i], 1));
			}
			Assert.False(monsters.FeedMonster(user, 1001, 0, rep));
			Assert.Equal("该位置已喂食", rep.errMsg);
			Assert.True(monsters.UpgradeMonster(user, 1001, new NetMessageBase()));
			// Each upgrade clears the fed list, except the last one, which reaches the maximum
			// level and keeps all foods.Length entries.
			Assert.Equal((level + 1, level + 1 < GameCfg.MONSTER_MAX_LEVEL ? 0 : foods.Length), (info.level, info.feeded.Count));
		}
		Assert.False(monsters.UpgradeMonster(user, 1001, rep));
		Assert.Equal("怪兽已满级", rep.errMsg);
		Assert.False(monsters.FeedMonster(user, 1001, 0, new NetMessageBase()));
	}

	[Fact]
	public void ComposingTakesTheMaterialsOnlyWhenAllAreThere()
	{
		var bag = Comp<CompBag>();
		bag.AddItem(3001, 2);
		var rep = new NetMessageBase();
		Assert.False(bag.ComposeItem(user, 3007, rep));
		// Two of 3001 without 3002 are refused with 10003, and nothing is taken.
		Assert.True(rep.result == 10003 && bag.HaveItem(3001, 2));
		bag.AddItem(3002, 1);
		bag.AddItem(3001, 1);
		Assert.True(bag.ComposeItem(user, 3007, new NetMessageBase()));
		// From 3 of 3001 and 1 of 3002, composing leaves exactly one 3001, so the recipe uses 2 of
		// 3001 and 1 of 3002.
		Assert.True(bag.HaveItem(3007, 1) && bag.HaveItem(3001, 1) && !bag.HaveItem(3001, 2) && !bag.HaveItem(3002, 1));
	}

	[Fact]
	public void ShopSellsEggsOnceGoldRepeatedlyAndStopsWithoutDiamonds()
	{
		var shop = Comp<CompShop>();
		user._info.Diamond = 200;
		var rep = new NetMessageBase();
		Assert.True(shop.BuyGoods(user, 1, new NetMessageBase()));
		Assert.Contains(Comp<CompEgg>().eggList, e => e.id == 4005);
		// Passes only when the second purchase returns false with result 1.
		Assert.False(shop.BuyGoods(user, 1, rep) || rep.result != 1);
		Assert.True(shop.BuyGoods(user, 3, new NetMessageBase()) && shop.BuyGoods(user, 3, new NetMessageBase()));
		// The two gold packs use the remaining 100 diamonds, and each adds CalRewardGold(0, 0) to
		// the fresh user's gold.
		Assert.Equal((0L, 2L * ShopControl.CalRewardGold(0, 0)), (user._info.Diamond, user._info.Gold));
		Assert.False(shop.BuyGoods(user, 2, rep) || rep.result != 10004);
		Assert.DoesNotContain(Comp<CompEgg>().eggList, e => e.id == 4007);
		// Adds a row to the cached shop table so a gold-priced egg can be bought.
		DataCache.GetTable<TableShop>().Add(new TableShop { id = 4, type = ShopType.KeepSake, price = 1500, costtype = BasicType.GOLD, get = 4007 });
		Assert.True(shop.BuyGoods(user, 4, new NetMessageBase())); // an egg priced in gold
		// The two packs gave 2000 gold, and 2000 - 1500 leaves 500, so here CalRewardGold(0, 0) is
		// 1000.
		Assert.Equal(500L, user._info.Gold);
		Assert.Contains(Comp<CompEgg>().eggList, e => e.id == 4007);
	}

	[Fact]
	public void EggsFillTheOpenSlotsUpToThreeSpeedUpHatchAndShare()
	{
		var eggs = Comp<CompEgg>();
		// After parsing a record that has no egg list and calling FreshOnLogin, UnlockEgg must
		// still be able to add eggs.
		eggs.Parse(user, "{'opendNum':1,'cacheEggId':-1}"); // a stored record without the egg list
		eggs.FreshOnLogin(user);
		foreach (int id in new[] { 4001, 4002, 4003, 4004 })
			eggs.UnlockEgg(user, id, DataChangeReason.GM);
		var rep = new NetMessageBase();
		// rep is replaced on each call, so it always holds the message of the latest operation.
		bool Ope(int id, EggOpeType type) => eggs.OpeEgg(user, id, (int)type, rep = new NetMessageBase());
		Assert.True(Ope(4001, EggOpeType.Start));
		Assert.False(Ope(4002, EggOpeType.Start));
		Assert.Equal("位置已满", rep.errMsg);
		Assert.True(Ope(0, EggOpeType.OpenPos) && Ope(0, EggOpeType.OpenPos));
		Assert.False(Ope(0, EggOpeType.OpenPos));
		// Slots open one at a time up to three, and a fourth request is refused.
		Assert.Equal((3, "槽位已满"), (eggs.opendNum, rep.errMsg));
		Assert.True(Ope(4002, EggOpeType.Start) && Ope(4003, EggOpeType.Start));
		Assert.False(Ope(4004, EggOpeType.Start));
		// Eggs started later take the next free index, and the egg that has not started keeps -1.
		Assert.Equal(new[] { 0, 1, 2, -1 }, eggs.eggList.ConvertAll(e => e.index).ToArray());
		Assert.True(Ope(4001, EggOpeType.Speed) && Ope(4002, EggOpeType.Speed));
		// The speed-up finishes 4001 but leaves 4002 running, shortened by WATCH_REDUCE_TIME from
		// its 28800 seconds.
		Assert.Equal((EggState.Finish, EggState.Running, 28800.0 - GameCfg.WATCH_REDUCE_TIME),
			(eggs.eggList[0].state, eggs.eggList[1].state, (eggs.eggList[1].endTime - eggs.eggList[1].startTime).TotalSeconds));
		// With || both calls run only if the first returns false, so the error read next comes
		// from 4004.
		Assert.False(Ope(4002, EggOpeType.Finish) || Ope(4004, EggOpeType.Finish)); // still running, not started
		Assert.Equal((4, "尚未孵化完成"), (eggs.eggList.Count, rep.errMsg));
		Assert.True(Ope(4001, EggOpeType.Finish) && Comp<CompMonster>().GetMonsterInfo(1003) != null);
		Assert.DoesNotContain(eggs.eggList, e => e.id == 4001);
		Assert.True(Ope(4008, EggOpeType.Share)); // a shared egg waits for its reward
		// The shared egg is only cached; the list still has 3 eggs.
		Assert.Equal((4008, 3), (eggs.cacheEggId, eggs.eggList.Count));
		string etc = "";
		var list = new List<RewardInfo>();
		Assert.True(Comp<CompReward>().RecieveReward(user, RecieveRewardType.ShareEgg, ref etc, ref list, rep));
		// Receiving the share reward clears the cache and appends 4008 as the fourth egg.
		Assert.Equal((-1, 4008), (eggs.cacheEggId, eggs.eggList[3].id));
	}

	[Fact]
	public void GiftPackHoldsGoldAndTwoTableItemsAndComesBackEveryThreeBattles()
	{
		var seen = new HashSet<int>();
		for (int i = 0; i < 200; i++)
		{
			var gifts = LotteryControl.RandomGiftList();
			Assert.NotEqual(gifts[0].value, gifts[1].value); // two different rows
			foreach (var gift in gifts)
				seen.Add(DataCache.GetTable<TableGift>().FindIndex(t => t.item == gift.value && t.num == gift.num && gift.type == RewardType.Item));
		}
		Assert.Equal(DataCache.GetTable<TableGift>().Count, seen.Count); // every row is picked, never anything else
		Assert.DoesNotContain(-1, seen);
		var rewards = Comp<CompReward>();
		var list = new List<RewardInfo>();
		bool isNew = false;
		Assert.True(rewards.CheckGiftList(user, ref list, ref isNew) && isNew);
		// The full gift list adds the gold entry in front of the two items, which makes 3 entries.
		Assert.Equal((3, RewardType.Gold, ShopControl.CalRewardGold(0, 0)), (list.Count, list[0].type, list[0].num));
		string etc = "";
		Assert.True(rewards.RecieveReward(user, RecieveRewardType.Gift, ref etc, ref list, new NetMessageBase()));
		for (int battle = 0; battle < GameCfg.GIFT_REFRESH_NUM; battle++)
		{
			list = new List<RewardInfo>();
			// After it is received, the gift stays away for GIFT_REFRESH_NUM battles, each counted
			// by AddRefreshCount, and it returns once all of them are counted.
			Assert.False(rewards.CheckGiftList(user, ref list, ref isNew));
			rewards.AddRefreshCount();
		}
		Assert.True(rewards.CheckGiftList(user, ref list, ref isNew));
	}
}
