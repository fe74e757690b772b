/*
 * Plain data classes for user, monster, egg, city, item, reward and battle records, plus enums and
 * int constant sets for table types, game states and change reasons. The classes hold only public
 * fields and defaults, with no logic. Several enums give one value two names. Where values are
 * saved or match table columns, the numbers themselves must stay fixed.
 */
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
    /// <summary>
    /// Lists and dictionaries in this class have no initializer, so they start null; nothing in
    /// these classes creates them.
    /// </summary>
    public List<MonsterInfo> monsterOwns;
    public List<EggInfo> eggList;
    public int openedNum;
    public int cacheEggId;
    public long offlineGold;
    /// <summary>
    /// DateTime fields that are never assigned hold DateTime.MinValue.
    /// </summary>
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
    /// <summary>
    /// isNew and reduceTime are the only EggInfo fields with explicit defaults, false and 0, which
    /// are also the language defaults.
    /// </summary>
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
    /// <summary>
    /// Same int-to-int dictionary shape as UserExtraInfo.damages.
    /// </summary>
    public Dictionary<int, int> damages;
}

// 属性类型（Gold、Diamond 直接发数值，其余发 json）
public enum PropertyType
{
    Gold = 1,
    Diamond = 2,
    Upgrades = 3,
    /// <summary>
    /// Members after Upgrades take implicit values counting on from 3, so Offline is 4 and Guide is
    /// 13; inserting a member shifts every later value.
    /// </summary>
    Offline,
    WatchLimit,
    City,
    Monster,
    Egg,
    Battle,
    Shop,
    Tool,
    Gift,
    Guide,
}

// 奖励类型，与 BasicType 数值一致
public enum RewardType
{
    Gold = 1,
    Diamond = 2,
    Item = 3,
}

// 基础资源类型
public class BasicType
{
    public const int GOLD = 1;
    public const int DIAMOND = 2;
    public const int ITEM = 3;
    /// <summary>
    /// Value 4 has no RewardType counterpart, so only 1 to 3 can be cast between the two.
    /// </summary>
    public const int HALL_OF_FAME = 4;     // 离线收益升级
}

// 商店商品类型（TableShop.type）
public class ShopType
{
    public const int KeepSake = 1;     // 蛋
    public const int Gold = 2;         // 金币包
}

// 升级类型（TableUpgrade.type）
public enum UpgradeType
{
    /// <summary>
    /// Same value as EvolutionType.Offline; OfflineControl matches it against TableUpgrade.type to
    /// find offline upgrade rows.
    /// </summary>
    Offline = 4,
}

public enum EvolutionType
{
    Strength = 1,
    Speed = 2,
    Gold = 3,
    Offline = 4,
}

// 蛋状态，存档里存数值
public enum EggState
{
    None = 0,
    /// <summary>
    /// Idle is another name for None and Grown for Finish, so only three distinct values exist; a
    /// switch may list just one name per value.
    /// </summary>
    Idle = None,
    Running = 1,
    Finish = 2,
    Grown = Finish,
}

// 蛋的产出方式（TableEgg.producetype）
public class EggType
{
    public const int City = 1;     // 通关城市获得
    public const int Shop = 2;     // 分享获得
    public const int Egg = 3;      // 商店购买
}

// 分享渠道（TableEgg.producevalue）
public class EggShop
{
    public const int Store = 1;
    public const int Train = 2;
    public const int Nest = 3;
}

public enum EggOpeType
{
    OpenPos,
    Share,
    Start,
    Speed,
    Finish,
}

public enum RecieveRewardType
{
    Double,
    Lottery,
    Gift,
    ShareEgg,
    Diamond,
    Battle,
}

public enum GuideType
{
    Normal,
    Egg,
    Offline,
    Like,
}

public enum MsgType
{
    Normal,
    Monster,
    Egg,
}

// 数据变化原因
public enum DataChangeReason
{
    /// <summary>
    /// Implicit values start at 0, so NONE is also what an unassigned field of this type holds.
    /// </summary>
    NONE,
    GM,
    COMPOSE,
    AD_DOUBLE,
    LOTTERY,
    GIFT,
    SHARE,
    WATCH_VIDEO,
    GAME,
    GOLD,
}

// 本地服务器的操作
public enum ActionType
{
    Login,
    Evolution,
    ChangeCity,
    SelectMonster,
    GetOfflineGold,
    GM,
    BattleStart,
    BattleOver,
    ReadUserMsg,
    RecieveReward,
    Buy,
    UpgradeMonster,
    FeedMonster,
    ComposeItem,
    OpeEgg,
    CheckGift,
    Guide,
    PropChange,
}

// 技能类型（TableGene.type）
public enum SkillType
{
    NONE = 0,
    GIANT = 1,
    Z_RUSH = 2,
    TRAP_SPRING = 3,
    TRAP_BANANA = 4,
    TRAP_ACCELERATE = 5,
    PERFECT_START = 6,
    TRAP_BARBETTE = 7,
    TRAP_OBSTACLE = 8,
    GOLD = 9,
    DAY_SPEED = 10,
    EVENING_SPEED = 11,
    NIGHT_SPEED = 12,
    DEFENSE_RAIN = 13,
    DEFENSE_SNOW = 14,
    DEFENSE_THUNDER = 15,
}

// 建筑类型（TableBuild.type，0..13）
public enum BuildingType
{
    /// <summary>
    /// No member uses 1, and each alias shares its partner's value; the 0..13 range therefore
    /// includes an unnamed 1.
    /// </summary>
    ROAD = 0,
    BIG = 2,
    SMALL = 3,
    TREE = 4,
    ETC = 5,
    OTHER = ETC,
    GOLD = 6,
    OBSTACLE = 7,
    TRAP = OBSTACLE,
    BARBETTE = 8,
    BOMB = BARBETTE,
    SPRING = 9,
    TRAP_CONTROL = SPRING,
    ACCELERATE = 10,
    TRAP_SPEEDUP = ACCELERATE,
    BANANA = 11,
    TRAP_ENERGY = BANANA,
    GIANT_ENERGY = 12,
    ENERGY_GIANT = GIANT_ENERGY,
    Z_ENERGY = 13,
    ENERGY_Z = Z_ENERGY,
}

// 天气（TableMap.weather）
public enum WeatherType
{
    NONE = 0,
    RAIN,
    SNOW,
    THUNDER,
}

// 城市时间（TableMap.time）
public enum CityTimeType
{
    NONE = 0,
    DAY,
    EVENING,
    NIGHT,
}

public enum GameEffectType
{
    EXPLODE,
    IMPACT,
    RUSH,
    FLYCOIN,
    GHOST,
    CLOUD,
    SPEED,
}

public enum EffectSpeedStep
{
    START,
    SCROLL,
    END,
}

public enum BombState
{
    NONE,
    WAITING,
    FLYING,
    HITTING,
}

// 道路连接方向
public enum LinkDir
{
    UP = 0,
    DOWN = 1,
    /// <summary>
    /// DOWM is the same value as DOWN, not a fifth direction.
    /// </summary>
    DOWM = DOWN,
    LEFT = 2,
    RIGHT = 3,
}

public enum RoadDir
{
    HORIZONTAL,
    VERTICAL,
}

// 开局评价
public enum GameStartMode
{
    /// <summary>
    /// Values rise with the rating from 0 to 3, so ratings compare numerically.
    /// </summary>
    UMM = 0,
    NICE = 1,
    GREAT = 2,
    PERFECT = 3,
}

public enum MonsterEffectType
{
    PERFECT,
}

public enum BattleStatus
{
    PREPARE = 0,
    /// <summary>
    /// none equals PREPARE, both 0, which is also the value of an unset field.
    /// </summary>
    none = PREPARE,
    RUNNING,
    OVER,
}

// 操作模式（存储值：1 点击即换向，2 点左右半屏定方向；新用户默认 2，只有 2 有战斗引导）
public enum ControlMode
{
    /// <summary>
    /// Only value 2 has a name; a stored 1 casts to an unnamed ControlMode value.
    /// </summary>
    SingleTouch = 2,
}

public enum MonsterDir
{
    /// <summary>
    /// The values are the signs -1 and +1.
    /// </summary>
    Left = -1,
    Right = 1,
}

public enum ScoreMode
{
    PRE,
    NEW,
}

// 调试选项，顺序与 Debug 界面列表一致
public enum DebugType
{
    /// <summary>
    /// Declaration order sets the values 0 to 3, so reordering changes which list entry each member
    /// maps to.
    /// </summary>
    AdTestMode,
    InputAccount,
    OpenProfile,
    SetResolution,
}

// 帮助提示（TableTip.id）
public enum FuncTipType
{
    None = 0,
    MonsterUI = 1,
    UpgradeUI = 2,
    MonsterEgg = 3,
}
