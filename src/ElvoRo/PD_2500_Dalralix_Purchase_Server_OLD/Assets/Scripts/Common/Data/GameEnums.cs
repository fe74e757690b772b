using System;
using System.Collections.Generic;

public class UserBaseInfo
{
    public string name;
    public long gold;
    public long diamond;
    public int loginDay;
}

public class UserExtraInfo
{
    public bool guideOver;
    public int guideIndex;
    public int showLikeTime;
    public int showLikePlayNum;
    //引导: 引导到离线领取
    public bool guideOffline;
    public bool guideEgg;
    public int curMonster;
    public List<MonsterInfo> monsterOwns;
    public List<EggInfo> eggList;
    public int openedNum;
    public int cacheEggId;
    public long offlineGold;
    public DateTime lastCollectTime;   // 上次领取奖励时间
    public DateTime realRefreshTime;   // 登陆刷新时间
    public DateTime lastGetJewelWatchTime;
    public DateTime lastAccHatchWatchTime;
    public int limitWatchTime;

    public int curCity;
    public List<CityInfo> cityOwns;
    public int gameTotal;
    public int finishedTotal;
    public int superProgress;
    public Dictionary<int, int> damages;
    public Dictionary<int, int> upgrades;
    public List<ItemInfo> bagItems;
    public List<int> buyGoods;
    public List<RewardInfo> giftList;
}
public class DataMsgInfo
{
    public int id;
    public PropertyType proType;
    public int etcId;
    public int changeV;
    public int currentV;
    public int reason;
    public int reasonEtc;
    public string extra;
}
public class RewardInfo
{
    public RewardType type;
    public int value;
    public int num;
}

public class PropInfo
{
    public PropertyType propType;
    public string value;
}

public class MonsterInfo
{
    public int id;
    public int level;
    public List<int> feeded;
    public bool isNew;
}
public class CityInfo
{
    public int id;
    public bool success;
    public int hisDistance;
}
public class ItemInfo
{
    public int id;
    public int num;
}
public class EggInfo
{
    public int id;
    public DateTime startTime;
    public DateTime endTime;
    public EggState state;
    public int index;
    public bool isNew = false;
    public long reduceTime = 0;
}
public class FeedInfo
{
    public int monster;
    public int feedIndex;
    public int itemId;
}

public class BattleResult
{
    public int city;
    public int coin;
    public int distance;   // 本次最远距离
    public List<int> drops;
    public Dictionary<int, int> damages;
}
