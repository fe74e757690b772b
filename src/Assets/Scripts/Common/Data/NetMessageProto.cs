/*
 * Defines response messages that share NetMessageBase's result code and error text and add their
 * own payload fields. They serialize to JSON with null fields dropped. SetActionError records a
 * failure, raises a limit event for gold or diamond shortfalls, and can show the message as a tip.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 通用错误码
/// </summary>
public class ActionErrorCode
{
    /// <summary>
    /// 0 marks success and is also the default of result, so an untouched message reads as
    /// succeeded; the resource-limit codes sit in a separate range starting at 10001.
    /// </summary>
    public const int Common_Succeed = 0;
    public const int Common_Error = 1;
    public const int Common_TableInvalid = 2;
    public const int Param_Invalid = 3;

    public const int LimitGold = 10001;
    public const int LimitEnergy = 10002;
    public const int LimitTool = 10003;
    public const int LimitDiamond = 10004;
}


//操作失败消息
public class NetMessageBase
{
    /// <summary>
    /// 错误码
    /// </summary>
    public int result = 0;

    public virtual string ToJson()
    {
        // Ignoring nulls drops unset reference fields such as list or info; errMsg starts as an
        // empty string, so it is written unless it is set to null.
        return JsonConvert.SerializeObject(this, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
    }

    public override string ToString()
    {
        // ToString returns the same JSON, so logging a message prints its fields.
        return ToJson();
    }

    /// <summary>
    /// 错误消息
    /// </summary>
    public string errMsg = "";
    /// <summary>
    /// 设置错误码
    /// </summary>
    public void SetActionError(int code, string msg="", bool showTip = false)
    {
        // Both fields are overwritten on every call, so a later call replaces any earlier code and
        // text.
        result = code;
        errMsg = msg;
        // Only LimitGold and LimitDiamond raise events; LimitEnergy and LimitTool just set the
        // code.
        if (code == ActionErrorCode.LimitGold)
        {
            PelbeRio.BSingleton<PelbeRio.BEventMgr>.I.dispatchEvent(GameEvent.UIGoldLimit);
        }
        else if (code == ActionErrorCode.LimitDiamond)
        {
            PelbeRio.BSingleton<PelbeRio.BEventMgr>.I.dispatchEvent(GameEvent.UIDiamondLimit);
        }

        // The tip needs both a non-empty message and showTip, so by default the error is recorded
        // without any tip.
        if (!string.IsNullOrEmpty(msg)&&showTip)
            UIUtil.ShowTip(msg);
    }
}


// 登录请求响应
public class S2CLoginResponse : NetMessageBase
{
    // 账号
    public string account;
    // 基础信息
    public UserBaseInfo info;
    // 额外数据
    public UserExtraInfo extra;
}

// 广播RPC
public class S2CUserMsgAnnounce : NetMessageBase
{
    public List<DataMsgInfo> list;
}

//广播用户属性改变
public class S2CSyncProperty : NetMessageBase
{
    public List<PropInfo> list;
}


//变身
public class S2CEvolutionResponse : NetMessageBase
{
    public int type;
}

/// <summary>
/// 切换地图
/// </summary>
public class S2CChangeCityResponse : NetMessageBase
{
    public int cityId;
}

/// <summary>
/// 切换怪兽
/// </summary>
public class S2CChangeMonsterResponse : NetMessageBase
{
    public int monsterId;
}

/// <summary>
/// 升级怪兽
/// </summary>
public class S2CUpgradeMonsterResponse : NetMessageBase
{
    public int monsterId;
    public int level;
}

/// <summary>
/// 喂养怪兽
/// </summary>
public class S2CFeedMonsterResponse : NetMessageBase
{
    /// <summary>
    /// 怪兽id
    /// </summary>
    public int monsterId;
}

/// <summary>
/// 合成装备
/// </summary>
public class S2CComposeResponse : NetMessageBase
{
    public int itemId;
}

/// <summary>
/// 开始游戏
/// </summary>
public class S2CBattleStartResponse : NetMessageBase
{
    public int cityId;
    /// <summary>
    /// 今日总游玩次数
    /// </summary>
    public int gameTimes;
    /// <summary>
    /// 今日完成次数
    /// </summary>
    public int finishedTimes;
}

/// <summary>
/// 游戏结束，返回奖励
/// </summary>
public class S2CBattleOverResponse : NetMessageBase
{
    public int cityId;
    public int coin;
    public int progress;
    public List<int> drops;
}

public class S2CBuyResponse : NetMessageBase
{
    /// <summary>
    /// 物品id
    /// </summary>
    public int goodsId;
}

public class S2CEggResponse : NetMessageBase
{
    public int eggId;
    public EggOpeType opeType;
}

public class S2CRewardResponse : NetMessageBase
{
    public RecieveRewardType rewardType;
    public string extValue;
    public List<RewardInfo> list;
}

//刷新礼包结果
public class S2CGiftResponse : NetMessageBase
{
    //是否新的礼包
    public bool isNew;
    public List<RewardInfo> list;
}

//领取离线结果
public class S2COfflineResponse : NetMessageBase
{
    public long offlineGold;
}

/// <summary>
/// 更新新手引导
/// </summary>
public class S2CGuideResponse : NetMessageBase
{
    public bool guideOver;
    public int guideIndex;
    public GuideType guideType;
}


/// <summary>
/// GM指令结果
/// </summary>
public class S2CGMResponse : NetMessageBase
{
    public string gmMsg;
}
