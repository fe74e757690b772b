/*
-- 玩家发送的协议

玩家通过 AccountLogin 发送登录（注册）信息
玩家通过 UpgradeEvolution 发送升级某项属性的请求
玩家通过 UpgradeMonster 发送升级某个怪物等级的请求
玩家通过 SelectMonster  发送切换当前使用怪物的请求
玩家通过 ChangeCity 发送切换地图的请求
玩家通过 GetOfflineGold 发送领取离线收益的请求
*/

using Table;
using Newtonsoft.Json;

/// <summary>
/// Each method forwards one ActionType and its arguments to LocalData.HandleAction; nothing is
/// checked here, so any validation lies in the handler.
/// </summary>
public class NetUtils
{
    #region 发送消息

    /// <summary>
    /// An empty account is passed through unchanged.
    /// </summary>
    public static void AccountLogin(string account = "")
    {
        LocalData.HandleAction(ActionType.Login, account);
    }

    // 升级等级属性
    public static void UpgradeEvolution(EvolutionType type, bool free = false)
    {
        // The enum goes as its int value, and free is forwarded as given.
        LocalData.HandleAction(ActionType.Evolution, (int) type, free);
    }
    
    public static void SelectMonster(int monsterId)
    {
        LocalData.HandleAction(ActionType.SelectMonster, monsterId);
    }

    // 广播怪兽等级
    public static void UpgradeMonster(int monsterId)
    {
        LocalData.HandleAction(ActionType.UpgradeMonster, monsterId);
    }

    public static void FeedMonster(int monsterId, int index)
    {
        // index is sent beside monsterId, in that order.
        LocalData.HandleAction(ActionType.FeedMonster, monsterId, index);
    }
    
    // 修改全局收益倍率
    public static void ChangeCity(int cityId)
    {
        LocalData.HandleAction(ActionType.ChangeCity, cityId);
    }
    
    // 领取离线收益
    public static void GetOfflineGold(bool isDouble = false)
    {
        // isDouble defaults to false and is forwarded as given.
        LocalData.HandleAction(ActionType.GetOfflineGold, isDouble);
    }

    // 购买道具
    public static void BuyItem(int id)
    {
        LocalData.HandleAction(ActionType.Buy, id);
    }
    
    public static void ComposeItem(int id)
    {
        LocalData.HandleAction(ActionType.ComposeItem, id);
    }
    
    public static void SendOpeEgg(EggOpeType type,int eggId = 0)
    {
        // The type goes as an int, and eggId defaults to 0.
        LocalData.HandleAction(ActionType.OpeEgg, (int)type,eggId);
    }
    
    
    // 额外领取奖励
    public static void GameRecieveReward(RecieveRewardType type, string etc = "")
    {
        // Extra text travels in etc after the int type.
        LocalData.HandleAction(ActionType.RecieveReward, (int) type, etc);
    }
    
    // 游戏开始
    public static void SendGameStart(int cityId)
    {
        LocalData.HandleAction(ActionType.BattleStart, cityId);
    }
    
    // 游戏结束
    public static void SendGameOver(BattleResult result)
    {
        // The BattleResult object is passed whole, not broken into fields.
        LocalData.HandleAction(ActionType.BattleOver, result);
    }
    
    public static void CheckGiftInfo()
    {
        // Takes no arguments beyond the action type.
        LocalData.HandleAction(ActionType.CheckGift);
    }

    public static void Guide(GuideType guideType = GuideType.Normal)
    {
        // GuideType.Normal is used when no type is given, and it is sent as an int.
        LocalData.HandleAction(ActionType.Guide, (int)guideType);
    }

    public static void SendReadMail(int id, MsgType type = MsgType.Normal)
    {
        // The mail id and the message type go in that order, the type as an int.
        LocalData.HandleAction(ActionType.ReadUserMsg, id, (int)type);
    }
    
    
    public static void SendGM(string msg)
    {
        // The GM text is forwarded raw, with no parsing here.
        LocalData.HandleAction(ActionType.GM, msg);
    }
    
    #endregion
}
