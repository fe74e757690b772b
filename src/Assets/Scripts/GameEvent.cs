// 事件定义
public class GameEvent
{
    // 加载结束
    public static readonly string LOAD_END = "LOAD_END";
    // 登陆响应
    public static readonly string NetLoginRep = "NetLoginRep";
    // 变身
    public static readonly string NetEvolutionRep = "NetEvolutionRep";
    // 通知
    public static readonly string NetMsgAnnounce = "NetMsgAnnounce";
    // 属性变更
    public static readonly string NetPropChange = "NetPropChange";
    // 切换地图
    public static readonly string NetChangeCityRep = "NetChangeCityRep";
    // 切换怪兽
    public static readonly string NetChangeMonsterRep = "NetChangeMonsterRep";
    // 升级怪兽
    public static readonly string NetUpgradeMonsterRep = "NetUpgradeMonsterRep";
    // 怪兽喂食
    public static readonly string NetFeedMonsterRep = "NetFeedMonsterRep";
    // 合成
    public static readonly string NetComposeRep = "NetComposeRep";
    // 离线
    public static readonly string NetOfflineRep = "NetOfflineRep";
    // 开始战斗
    public static readonly string NetBattleStartRep = "NetBattleStartRep";
    // 结束战斗
    public static readonly string NetBattleOverRep = "NetBattleOverRep";
    // 获取奖励
    public static readonly string NetRewardRep = "NetRewardRep";
    // 购买物品
    public static readonly string NetBuyGoodsRep = "NetBuyGoodsRep";

    /// <summary>
    /// Event names are plain strings compared by value, so each must stay unique in this class;
    /// these Net entries keep the value equal to the field name, like those above.
    /// </summary>
    public static readonly string NetEggRep = "NetEggRep";

    public static readonly string NetCheckGiftRep = "NetCheckGiftRep";

    public static readonly string NetGuideRep = "NetGuideRep";

    public static readonly string NetGMRep = "NetGMRep";

    // 资源变更
    public static readonly string UIPropChangeEvent = "UIPropChangeEvent";
    /// <summary>
    /// Per-resource events sit alongside the general UIPropChangeEvent, so a view can listen for
    /// gold alone rather than every property change.
    /// </summary>
    public static readonly string UIUpdateGold = "UIUpdateGold";
    public static readonly string UIUpdateDiamond = "UIUpdateDiamond";
    public static readonly string UIUpdateOffline = "UIUpdateOffline";
    public static readonly string UIRefreshOfflineGold = "UIRefreshOfflineGold";
    public static readonly string UIUpdateVideo = "UIUpdateVideo";
    /// <summary>
    /// NetMessageBase.SetActionError dispatches this event for ActionErrorCode.LimitGold, and
    /// UIDiamondLimit below for LimitDiamond; the other limit codes raise no event.
    /// </summary>
    public static readonly string UIGoldLimit = "UIGoldLimit";
    public static readonly string UIDiamondLimit = "UIDiamondLimit";
    // 更新地图信息
    public static readonly string UIUpdateCity = "UIUpdateCity";
    // 更新怪兽信息
    public static readonly string UIUpdateMonster = "UIUpdateMonster";
    // 更新蛋信息
    public static readonly string UIUpdateEgg = "UIUpdateEgg";
    // 更新工具信息
    public static readonly string UIUpdateTool = "UIUpdateTool";
    // UI重要舞台
    public static readonly string UIMonsterTip = "UIMonsterTip";
    /// <summary>
    /// The UI prefix is only a naming habit; dispatchEvent receives just the string, so only the
    /// exact text matters to listeners.
    /// </summary>
    public static readonly string UIEggTip = "UIEggTip";
    public static readonly string UIMonsterUpgradeTip = "UIMonsterUpgradeTip";
    public static readonly string UIEggFinishTip = "UIEggFinishTip";
    public static readonly string UIMainActionOver = "UIMainActionOver";
    public static readonly string UIOnTouchMonsterCell = "UIOnTouchMonsterCell";

    //游戏开始
    public static readonly string GAME_START = "GAME_START";
    /// <summary>
    /// In-game events use upper-case names with a GAME_ prefix; renaming a value stops any listener
    /// registered under the old string.
    /// </summary>
    public static readonly string GAME_RESET = "GAME_RESET";
    public static readonly string GAME_MONSTER_CHANGE = "GAME_MONSTER_CHANGE";
    public static readonly string GAME_CITY_CHANGE = "GAME_CITY_CHANGE";
    public static readonly string GAME_BEST_DISTANCE = "GAME_BEST_DISTANCE";
    public static readonly string GAME_FINAL_RUSH_OVER = "GAME_FINAL_RUSH_OVER";
    public static readonly string GAME_SKILL_ENERGY = "GAME_SKILL_ENERGY";
    //使用大招之前现象
    public static readonly string GAME_SKILL_START = "GAME_SKILL_START";

    //游戏天气事件
    public static readonly string WEATHER_CHANGE = "WEATHER_CHANGE";
    //游戏天气闪电开始
    public static readonly string WEATHER_CHANGE_TIP_IN = "WEATHER_CHANGE_TIP_IN";
    //游戏天气闪电
    public static readonly string WEATHER_THUNDER_LIGHTING = "THUNDER_LIGHTING";
    //炸弹推下地上冒烟
    public static readonly string BOMB_TWINKLE = "BOMB_TWINKLE";
    /// <summary>
    /// End marker paired with BOMB_TWINKLE above; both strings must stay distinct for listeners to
    /// tell start from end.
    /// </summary>
    public static readonly string BOMB_TWINKLE_END = "BOMB_TWINKLE_END";
    //炸弹击中喷发
    public static readonly string BOMB_HIT_END = "BOMB_HIT_END";
    //云层掉落
    public static readonly string SHOW_CLOUD = "SHOW_CLOUD";
    /// <summary>
    /// The value differs from the field name, so anything registering by string must use
    /// REMOVE_CLOUD, not HIDE_CLOUD.
    /// </summary>
    public static readonly string HIDE_CLOUD = "REMOVE_CLOUD";
    //抽取蛋显示道具
    public static readonly string DROP_ITEM = "DROP_ITEM";
    //引导显示小手
    public static readonly string SHOW_GUIDE_HAND = "SHOW_GUIDE_HAND";
    //引导控制
    public static readonly string SHOW_GUIDE_CTRL = "SHOW_GUIDE_CTRL";

    //功能按钮红点
    public static readonly string SHOW_BAR_RED = "SHOW_BAR_RED";
    //切换场景执行广告相关回调
    public static readonly string REQUEST_AD_RESULT = "REQUEST_AD_RESULT";

    //游戏内点击离线收益
    public static readonly string CLICK_OFFLINE = "CLICK_OFFLINE";
}
