/*
 * Singleton holding the client's copy of the player account: currencies, cities, monsters, eggs,
 * items, upgrade levels, shop purchases, gifts, guide flags and video-watch limits. InitNetData
 * fills it from the login response. After that, UpdateProperties, subscribed in Init, replaces
 * whole sections as the server pushes them and dispatches UI events. OnMsgAnnounce queues
 * announcements, GetMsgInfo picks which one to show, and ReadMsg removes it and reports it read.
 * Update does nothing until login has finished; after that it flips running eggs to Finish once
 * their end time has passed.
 */
using PelbeRio;
using System;
using System.Collections.Generic;
using Table;

namespace Game.User
{
    public class ClientData : BSingleton<ClientData>
    {
        public long Gold { get; private set; }
        public long Diamond { get; private set; }
        public long OfflineGold { get; private set; }

        /// <summary>
        /// Set from realRefreshTime at login and on every Offline sync.
        /// </summary>
        public DateTime LastCollectTime { get; private set; }

        public int CurCityId { get; private set; }
        /// <summary>
        /// Highest id among CurCityId and the owned cities; recomputed at login and on each City
        /// sync.
        /// </summary>
        public int FarthestCityId { get; private set; }
        public int CurMonsterId { get; private set; }
        public int OpenedNum { get; private set; }
        /// <summary>
        /// A positive value makes CheckCacheReward send a share-egg claim.
        /// </summary>
        public int CacheEggId { get; private set; }
        //超级进度
        public int SuperProgress { get; private set; }
        //总战斗次数
        public int GameTotalTimes { get; private set; }
        //结束战斗次数
        public int GameFinishedTimes { get; private set; }

        public bool GuideOver { get; private set; }
        public int GuideIndex { get; private set; }
        public int ShowLikeTime { get; private set; }
        public int ShowLikePlayNum { get; private set; }
        public bool GuideOffline { get; private set; }
        public bool GuideEgg { get; private set; }

        /// <summary>
        /// Public fields rather than private-set properties; written at login and on WatchLimit
        /// syncs.
        /// </summary>
        public DateTime LastWatchTime;
        public DateTime LastWatchSpeedTime;

        /// <summary>
        /// CheckCanWatch refills this locally to GameCfg.WATCH_VIDEO_LIMIT once a new day has
        /// begun.
        /// </summary>
        public int LimitWatchTime;

        /// <summary>
        /// Upgrade type to level; GetUpgradeLevel reads a missing type as level 0.
        /// </summary>
        public Dictionary<int, int> upgradeDic;
        public Dictionary<int, ItemInfo> itemDic;
        public Dictionary<int, CityInfo> cityDic;
        public Dictionary<int, MonsterInfo> monsterDic;
        public List<EggInfo> eggList;
        /// <summary>
        /// Holds the same EggInfo objects as eggList, restricted to eggs whose state is not None,
        /// so state changes made in Update are also seen through eggList.
        /// </summary>
        public List<EggInfo> runningEggs;
        /// <summary>
        /// Used as a set of bought goods ids; every value added is true.
        /// </summary>
        public Dictionary<int, bool> buyGoodsDic;
        public List<RewardInfo> giftList;

        //公告信息
        private List<DataMsgInfo> msgInfoList;

        /// <summary>
        /// Makes GetMsgInfo run the monster-upgrade check only once, on its first call after Init.
        /// </summary>
        private bool hasCheckTip;
        /// <summary>
        /// Gates Update; only the end of InitNetData sets it to true.
        /// </summary>
        private bool loginSuccess;

        /// <summary>
        /// Collections are created only when null, so if Init runs again the existing ones are kept
        /// and then emptied by Reset.
        /// </summary>
        protected override void Init()
        {
            loginSuccess = false;
            if (upgradeDic == null)
                upgradeDic = new Dictionary<int, int>();
            if (itemDic == null)
                itemDic = new Dictionary<int, ItemInfo>();
            if (cityDic == null)
                cityDic = new Dictionary<int, CityInfo>();
            if (monsterDic == null)
                monsterDic = new Dictionary<int, MonsterInfo>();
            if (msgInfoList == null)
                msgInfoList = new List<DataMsgInfo>();
            if (buyGoodsDic == null)
                buyGoodsDic = new Dictionary<int, bool>();
            if (eggList == null)
                eggList = new List<EggInfo>();
            if (runningEggs == null)
                runningEggs = new List<EggInfo>();
            if (giftList == null)
                giftList = new List<RewardInfo>();
            hasCheckTip = false;
            Reset();
            BEventMgr.I.addEvent(GameEvent.NetPropChange, this, UpdateProperties);
            BEventMgr.I.addEvent(GameEvent.NetMsgAnnounce, this, OnMsgAnnounce);
            BEventMgr.I.addEvent(SDKEvent.OnAppResume, this, OnAppResume);
        }

        private void OnAppResume()
        {
            CheckCacheReward();
        }

        /// <summary>
        /// Only sends the claim request; CacheEggId changes later, when an Egg sync arrives.
        /// </summary>
        public void CheckCacheReward()
        {
            if (CacheEggId > 0)
            {
                // 有未领取的缓存分享蛋
                NetUtils.GameRecieveReward(RecieveRewardType.ShareEgg, "");
            }
        }

        /// <summary>
        /// Leaves currencies, ids, guide flags and msgInfoList untouched; InitNetData overwrites
        /// most of those values afterwards.
        /// </summary>
        private void Reset()
        {
            GameTotalTimes = 0;
            GameFinishedTimes = 0;
            upgradeDic.Clear();
            itemDic.Clear();
            cityDic.Clear();
            monsterDic.Clear();
            buyGoodsDic.Clear();
            eggList.Clear();
            runningEggs.Clear();
            giftList.Clear();
        }

        /// <summary>
        /// Reset comes first because Dictionary.Add throws on a key that is already present; a
        /// duplicate id inside one response would still throw.
        /// </summary>
        public void InitNetData(S2CLoginResponse response)
        {
            Reset();
            UserBaseInfo info = response.info;
            UserExtraInfo extra = response.extra;
            Gold = info.gold;
            Diamond = info.diamond;
            LastCollectTime = extra.realRefreshTime;
            OfflineGold = extra.offlineGold;
            CurCityId = extra.curCity;
            CurMonsterId = extra.curMonster;
            SuperProgress = extra.superProgress;
            GameTotalTimes = extra.gameTotal;
            GameFinishedTimes = extra.finishedTotal;
            OpenedNum = extra.openedNum;
            GuideOver = extra.guideOver;
            GuideIndex = extra.guideIndex;
            ShowLikeTime = extra.showLikeTime;
            ShowLikePlayNum = extra.showLikePlayNum;
            GuideOffline = extra.guideOffline;
            GuideEgg = extra.guideEgg;
            CacheEggId = extra.cacheEggId;
            //看视频时间
            LastWatchTime = extra.lastGetJewelWatchTime;
            LastWatchSpeedTime = extra.lastAccHatchWatchTime;

            LimitWatchTime = extra.limitWatchTime;

            // A null list in the response leaves the matching collection empty.
            if (extra.bagItems != null)
            {
                foreach(ItemInfo item in extra.bagItems)
                {
                    itemDic.Add(item.id, item);
                }
            }
            if (extra.monsterOwns != null)
            {
                foreach(MonsterInfo mon in extra.monsterOwns)
                {
                    monsterDic.Add(mon.id, mon);
                }
            }

            // Starts from the current city so the result is never below it: current 3 with owned
            // 1, 2 and 5 gives 5.
            FarthestCityId = CurCityId;
            if (extra.cityOwns != null)
            {
                foreach (CityInfo city in extra.cityOwns)
                {
                    cityDic.Add(city.id, city);
                    if (city.id > FarthestCityId)
                        FarthestCityId = city.id;
                }
            }

            if(extra.eggList != null)
            {
                foreach (EggInfo egg in extra.eggList)
                {
                    eggList.Add(egg);
                    // Eggs in any state other than None, Running or Finish for example, are also
                    // tracked as running.
                    if (egg.state != EggState.None)
                        runningEggs.Add(egg);
                }
            }

            if (extra.buyGoods != null)
            {
                foreach (int goods in extra.buyGoods)
                {
                    buyGoodsDic.Add(goods, true);
                }
            }

            if (extra.upgrades != null)
            {
                foreach (KeyValuePair<int, int> kv in extra.upgrades)
                {
                    upgradeDic.Add(kv.Key, kv.Value);
                }
            }
            

            // Set last, so Update starts ticking eggs only once every collection is filled.
            loginSuccess = true;
            BLog.Log("用户登录成功：账号:{0},登录天数:{1},金币:{2},钻石{3},离线金币:{4}",info.name,info.loginDay,info.gold,info.diamond,OfflineGold);
        }

        /// <summary>
        /// Linear scan; returns the first egg with that id, or null.
        /// </summary>
        public EggInfo GetEggInfo(int id)
        {
            for (int i = 0; i < eggList.Count; i++)
            {
                if (eggList[i].id == id)
                    return eggList[i];
            }
            return null;
        }

        public ItemInfo GetItemInfo(int id)
        {
            ItemInfo info;
            // TryGetValue leaves info null when the id is absent.
            itemDic.TryGetValue(id, out info);
            return info;
        }

        public CityInfo GetCityInfo(int id)
        {
            CityInfo info;
            cityDic.TryGetValue(id, out info);
            return info;
        }

        public MonsterInfo GetMonsterInfo(int id)
        {
            MonsterInfo info;
            monsterDic.TryGetValue(id, out info);
            return info;
        }

        public int GetUpgradeLevel(int type)
        {
            int level = 0;
            upgradeDic.TryGetValue(type, out level);
            return level;
        }

        /// <summary>
        /// True when the stack holds at least num; an absent item counts as not owned.
        /// </summary>
        public bool CheckOwnItem(int id,int num = 1)
        {
            ItemInfo info = GetItemInfo(id);
            return info != null && info.num >= num;
        }

        public bool CheckOwnMonster(int id)
        {
            MonsterInfo info = GetMonsterInfo(id);
            return info != null;
        }

        /// <summary>
        /// True exactly when the city is present in cityDic.
        /// </summary>
        public bool CheckCityAttackable(int id)
        {
            CityInfo info = GetCityInfo(id);
            return info != null;
        }

        /// <summary>
        /// Uses the HALL_OF_FAME upgrade level, which is 0 when that upgrade is absent.
        /// </summary>
        public int GetOfflineAddition()
        {
            int level = GetUpgradeLevel(BasicType.HALL_OF_FAME);
            return OfflineControl.GetOfflineBaseGold(CurCityId,level);
        }

        /// <summary>
        /// Picks the upgrade with the highest level. Because the comparison is strict, a tie keeps
        /// the type enumerated first. An empty dictionary gives type 0 at level 1. For example,
        /// {1:3, 2:5} gives type 2 at level 5. The cast applies to data.cost before it is
        /// multiplied by GameCfg.SHOP_GOLD_MULTIPLE, and 999 is returned when no row matches.
        /// </summary>
        public int GetLevelUpMaxCost()
        {
            int type = 0;
            int level = 0;
            foreach(KeyValuePair<int,int> kv in upgradeDic)
            {
                if(kv.Value > level)
                {
                    type = kv.Key;
                    level = kv.Value;
                }
            }
            if (level <= 0)
                level = 1;
            TableUpgrade data = DataCache.GetTableData<TableUpgrade>(
                (t) => { return t.type == type && t.level == level; }
                );
            if(data != null)
            {
                return (int)data.cost * GameCfg.SHOP_GOLD_MULTIPLE;
            }

            return 999;
        }

        /// <summary>
        /// Removes only the first entry with that id, and reports it read to the server even when
        /// it was not in the local list.
        /// </summary>
        public void ReadMsg(int id)
        {
            for(int i = 0; i < msgInfoList.Count; i++)
            {
                if(id == msgInfoList[i].id)
                {
                    msgInfoList.RemoveAt(i);
                    break;
                }
            }
            NetUtils.SendReadMail(id, MsgType.Normal);
        }

        /// <summary>
        /// Does not remove the message it returns; ReadMsg does that.
        /// </summary>
        public DataMsgInfo GetMsgInfo()
        {
            if(!hasCheckTip)
            {
                CheckMonsterUpgrade();
                hasCheckTip = true;
            }
            if (msgInfoList.Count == 0)
                return null;
            DataMsgInfo cityMsg = null;
            DataMsgInfo last = null;
            DataMsgInfo monMsg = null;
            DataMsgInfo eggMsg = null;
            // Priority is the last City message, then the last Egg message, then the last Monster
            // message, then the last message of any type. For [Monster a, City b, Egg c, City d]
            // the result is d; for [Tool x] it is x.
            for (int i = 0; i < msgInfoList.Count; i++)
            {
                last = msgInfoList[i];
                if(last.proType == PropertyType.City)
                {
                    cityMsg = last;
                }else if (last.proType == PropertyType.Monster)
                {
                    monMsg = last;
                }else if (last.proType == PropertyType.Egg)
                {
                    eggMsg = last;
                }
            }
            if (cityMsg != null) return cityMsg;
            if (eggMsg != null) return eggMsg;
            if (monMsg != null) return monMsg;
            return last;
        }

        private void OnMsgAnnounce(object data)
        {
            if (data == null) return;
            S2CUserMsgAnnounce response = Util.NetObjToClient<S2CUserMsgAnnounce>(data);
            if (response == null) return;
            // Monster, City, Tool and Egg announcements are queued for display; every other type
            // is reported read straight away and never shown.
            foreach (var info in response.list)
            {
                switch (info.proType)
                {
                    case PropertyType.Monster:
                        BLog.Log("获取新怪兽：{0}", info.etcId);
                        msgInfoList.Add(info);
                        break;
                    case PropertyType.City:
                        BLog.Log("解锁新城市：{0}", info.etcId);
                        msgInfoList.Add(info);
                        break;
                    case PropertyType.Tool:
                        BLog.Log("获取新道具：{0}", info.etcId);
                        msgInfoList.Add(info);
                        break;
                    case PropertyType.Egg:
                        BLog.Log("获取新怪兽蛋：{0}", info.etcId);
                        msgInfoList.Add(info);
                        break;
                    default:
                        NetUtils.SendReadMail(info.id, MsgType.Normal);
                        break;
                }
            }
        }

        /// <summary>
        /// Each entry replaces one section wholesale, clearing it and then refilling it, instead of
        /// merging. needCheckMonster defers the upgrade check so it runs once, after every entry in
        /// the batch has been applied.
        /// </summary>
        private void UpdateProperties(object data)
        {
            if (data == null) return;
            S2CSyncProperty response = Util.NetObjToClient<S2CSyncProperty>(data);
            if (response == null) return;
            bool needCheckMonster = false;
            foreach (var prop in response.list)
            {
                PropertyType type = prop.propType;
                switch (type)
                {
                    case PropertyType.Gold:
                        // The value arrives as a string; long.Parse throws if it is not a whole
                        // number.
                        Gold = long.Parse(prop.value);
                        BEventMgr.I.dispatchEvent(GameEvent.UIUpdateGold);
                        break;
                    case PropertyType.Diamond:
                        Diamond = long.Parse(prop.value);
                        BEventMgr.I.dispatchEvent(GameEvent.UIUpdateDiamond);
                        break;
                    case PropertyType.Upgrades:
                        UserExtraInfo info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null)
                        {
                            // A null upgrades list keeps the previous levels, because Clear is
                            // skipped.
                            if (info.upgrades != null)
                            {
                                upgradeDic.Clear();
                                foreach (KeyValuePair<int, int> kv in info.upgrades)
                                {
                                    upgradeDic.Add(kv.Key, kv.Value);
                                }
                            }
                        }
                        break;
                    case PropertyType.Offline:
                        // Switch sections share one scope, so info, declared in the Upgrades case,
                        // is reused here without a new declaration.
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null)
                        {
                            OfflineGold = info.offlineGold;
                            LastCollectTime = info.realRefreshTime;
                        }
                        // Dispatched even when the value could not be converted.
                        BEventMgr.I.dispatchEvent(GameEvent.UIUpdateOffline);
                        break;
                    case PropertyType.WatchLimit:
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if(info != null)
                        {
                            LastWatchTime = info.lastGetJewelWatchTime;
                            LastWatchSpeedTime = info.lastAccHatchWatchTime;
                            LimitWatchTime = info.limitWatchTime;
                        }
                        BEventMgr.I.dispatchEvent(GameEvent.UIUpdateVideo);
                        break;
                    case PropertyType.City:
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null)
                        {
                            cityDic.Clear();
                            CurCityId = info.curCity;
                            FarthestCityId = CurCityId;
                            if(info.cityOwns != null)
                            {
                                foreach (CityInfo city in info.cityOwns)
                                {
                                    cityDic.Add(city.id, city);
                                    if (city.id > FarthestCityId)
                                        FarthestCityId = city.id;
                                }
                            }
                            // Both city events fire only when the value converts, and
                            // GAME_CITY_CHANGE carries the new current city id.
                            BEventMgr.I.dispatchEvent(GameEvent.UIUpdateCity);
                            BEventMgr.I.dispatchEvent(GameEvent.GAME_CITY_CHANGE, CurCityId);
                        }
                        break;
                    case PropertyType.Monster:
                        bool hasNewMon = false;
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null)
                        {
                            monsterDic.Clear();
                            CurMonsterId = info.curMonster;
                            foreach (MonsterInfo mon in info.monsterOwns)
                            {
                                // The tip flag is true when any owned monster is marked new.
                                if(mon.isNew)
                                {
                                    hasNewMon = true;
                                }
                                monsterDic.Add(mon.id, mon);
                            }
                            BEventMgr.I.dispatchEvent(GameEvent.UIMonsterTip, hasNewMon);
                            BEventMgr.I.dispatchEvent(GameEvent.UIUpdateMonster);
                            BEventMgr.I.dispatchEvent(GameEvent.GAME_MONSTER_CHANGE, CurMonsterId);
                            // New monsters or levels can change whether an upgrade is possible.
                            needCheckMonster = true;
                        }
                        break;
                    case PropertyType.Egg:
                        bool hasNewEgg = false;
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null)
                        {
                            eggList.Clear();
                            runningEggs.Clear();
                            // An egg already in Finish state also raises the egg tip, in addition
                            // to eggs marked new.
                            OpenedNum = info.openedNum;
                            CacheEggId = info.cacheEggId;
                            foreach (EggInfo egg in info.eggList)
                            {
                                if(egg.isNew)
                                {
                                    hasNewEgg = true;
                                }
                                eggList.Add(egg);
                                if (egg.state != EggState.None)
                                {
                                    runningEggs.Add(egg);
                                    if(egg.state == EggState.Finish)
                                    {
                                        hasNewEgg = true;
                                    }
                                }
                            }
                            BEventMgr.I.dispatchEvent(GameEvent.UIUpdateEgg);
                            BEventMgr.I.dispatchEvent(GameEvent.UIEggTip, hasNewEgg);
                        }
                        break;
                    case PropertyType.Battle:
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null)
                        {
                            // Updates counters only; no UI event is dispatched.
                            SuperProgress = info.superProgress;
                            GameTotalTimes = info.gameTotal;
                            GameFinishedTimes = info.finishedTotal;
                        }
                        break;
                    case PropertyType.Shop:
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if(info != null)
                        {
                            buyGoodsDic.Clear();
                            foreach (int goodsId in info.buyGoods)
                            {
                                buyGoodsDic.Add(goodsId, true);
                            }
                        }
                        break;
                    case PropertyType.Tool:
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null)
                        {
                            // Item counts decide upgrade affordability, so the monster upgrade
                            // check is requested again.
                            itemDic.Clear();
                            foreach (ItemInfo item in info.bagItems)
                            {
                                itemDic.Add(item.id, item);
                            }
                            BEventMgr.I.dispatchEvent(GameEvent.UIUpdateTool);
                            needCheckMonster = true;
                        }
                        break;
                    case PropertyType.Gift:
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null)
                        {
                            giftList.Clear();
                            foreach (var gift in info.giftList)
                            {
                                giftList.Add(gift);
                            }
                        }
                        break;
                    case PropertyType.Guide:
                        info = Util.NetStrToClient<UserExtraInfo>(prop.value);
                        if (info != null) {
                            GuideIndex = info.guideIndex;
                            GuideOver = info.guideOver;
                            ShowLikePlayNum = info.showLikePlayNum;
                            GuideOffline = info.guideOffline;
                            ShowLikeTime = info.showLikeTime;
                            GuideEgg = info.guideEgg;
                        }
                        break;
                }
            }
            // Runs at most once per sync, even when both Monster and Tool entries arrived.
            if (needCheckMonster)
                CheckMonsterUpgrade();
        }

        /// <summary>
        /// The index is the slot position in the upgrade cost array returned by
        /// MonsterControl.GetUpgradeCost.
        /// </summary>
        public bool CheckMonsterFeeded(int id,int index)
        {
            MonsterInfo mon = GetMonsterInfo(id);
            return mon != null && mon.feeded.Contains(index);
        }

        public int[] GetMonsterUpgradeCost(int id)
        {
            MonsterInfo mon = GetMonsterInfo(id);
            // An unowned monster is priced at level 1.
            int lv = 1;
            if (mon != null) lv = mon.level;
            return MonsterControl.GetUpgradeCost(id, lv);
        }

        /// <summary>
        /// Stops at the first monster that can upgrade, and dispatches the flag even when it is
        /// false, so a stale tip can be cleared.
        /// </summary>
        private void CheckMonsterUpgrade()
        {
            bool hasUpgradeTip = false;
            foreach(int monId in monsterDic.Keys)
            {
                if(CheckMonsterUpgrade(monId))
                {
                    hasUpgradeTip = true;
                    break;
                }
            }
            BEventMgr.I.dispatchEvent(GameEvent.UIMonsterUpgradeTip, hasUpgradeTip);
        }

        /// <summary>
        /// A slot counts as covered if it was already fed or one of the item is owned. Otherwise
        /// every compose ingredient must be owned in the required amount, and an empty compose list
        /// fails. For example, with costs [A, B], slot 0 fed, B not owned, and B made from 2 C and
        /// 1 D while holding 3 C and 0 D, the result is false. Each slot checks stock on its own,
        /// so two slots can count the same items.
        /// </summary>
        public bool CheckMonsterUpgrade(int id)
        {
            MonsterInfo mon = GetMonsterInfo(id);
            if (mon == null || mon.level >= GameCfg.MONSTER_MAX_LEVEL)
                return false;
            int[] costs = MonsterControl.GetUpgradeCost(id, mon.level);
            for (int i = 0; i < costs.Length; i++)
            {
                if(!CheckMonsterFeeded(id,i) && !CheckOwnItem(costs[i]))
                {
                    List<ItemInfo> compose = ItemControl.GetComposeCost(costs[i]);
                    if (compose.Count > 0)
                    {
                        foreach (ItemInfo needItem in compose)
                        {
                            if (!CheckOwnItem(needItem.id, needItem.num))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For each owned monster, finds its TableMonster row, then the TableGene row with that
        /// gene id at the monster's level, and compares its type with the enum value cast to int.
        /// Returns on the first match.
        /// </summary>
        public bool CheckGeneExist(SkillType gene)
        {
            foreach(MonsterInfo monster in monsterDic.Values)
            {
                TableMonster monCfg = DataCache.GetTableData<TableMonster>(
                    (TableMonster m) => {
                        return m.id == monster.id;
                    }
                    );
                TableGene genCfg = DataCache.GetTableData<TableGene>(
                    (TableGene s) => {
                        return s.id == monCfg.gene && s.level == monster.level;
                    }
                    );
                if (genCfg.type == (int)gene)
                    return true;
            }
            return false;
        }

        public void Update(float dt)
        {
            if (!loginSuccess) return;
            // Only Running eggs whose endTime is at or before local DateTime.Now flip to Finish.
            // The tip event fires once for each egg flipped in this call.
            foreach (var egg in runningEggs)
            {
                if(egg.state == EggState.Running && DateTime.Compare(DateTime.Now,egg.endTime) >= 0)
                {
                    egg.state = EggState.Finish;
                    BEventMgr.I.dispatchEvent(GameEvent.UIEggFinishTip, true);
                }
            }
        }

        /// <summary>
        /// False once the guide flag is set or more than one egg exists. Otherwise true only if the
        /// egg with id 4006 is present and marked new.
        /// </summary>
        public bool CheckGuideEgg()
        {
            if (GuideEgg || eggList.Count > 1)
                return false;
            bool hasCheapEgg = false;
            for(int i = 0; i < eggList.Count; i++)
            {
                if (eggList[i].id == 4006 && eggList[i].isNew)
                {
                    hasCheapEgg = true;
                    break;
                }
            }
            return hasCheapEgg;
        }

        /// <summary>
        /// With no watches left, a new calendar day refills the limit and allows a watch without
        /// the cooldown check, while the same day refuses. With watches left, the seconds since
        /// LastWatchTime must reach GameCfg.WATCH_VIDEO_CD.
        /// </summary>
        public bool CheckCanWatch()
        {
            double cd = Util.GetDiffSeconds(LastWatchTime);
            if(LimitWatchTime <= 0)
            {
                if (!Util.IsSameDay(DateTime.Now, LastWatchTime))
                {
                    LimitWatchTime = GameCfg.WATCH_VIDEO_LIMIT;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            
            return cd >= GameCfg.WATCH_VIDEO_CD;
        }
    }
}
