/*
 * Keeps one local user in static state and stands in for a server. The user is loaded from
 * BStorage under a key made from LocalKey.DATA_KEY plus the account, and it is loaded lazily by
 * getUser. HandleAction turns positional arguments into the matching action's MessageData and runs
 * that action, which replies through the user's SendMessage. It then writes the whole user back to
 * storage as JSON. save depends on loadLocalData having set both currentKey and data.
 */
using System;
using BGame;
using PelbeRio;

public class LocalData
{
    /// <summary>
    /// Storage key of the loaded user; save writes to it and ClearData blanks it.
    /// </summary>
    public static string currentKey = "";
    public static bool userLogined = false;

    public static LocalUser data = null;

    public static void loadLocalData(string account) {
        if (string.IsNullOrEmpty(account)) {
            // An empty account falls back to GameCfg.DefaultUID, so the default user and an
            // explicit account with that id share the same key.
            account = GameCfg.DefaultUID;
        }

        currentKey = LocalKey.DATA_KEY + account;
        // A missing key gives "", which is passed to LocalUser as it is.
        string content = PelbeRio.BSingleton<PelbeRio.BStorage>.I.getString(currentKey, "");
        data = new LocalUser(account, content);
        userLogined = true;
    }

    /// <summary>
    /// With clearAll, the SDK state and all storage are cleared, then the current user's entry is
    /// set to an empty string. In every case the in-memory user is dropped.
    /// </summary>
    public static void ClearData(bool clearAll) {
        if (clearAll) {
            PelbeRio.BMonoSingleton<AuthorSDK>.I.Clear();
            PelbeRio.BSingleton<PelbeRio.BStorage>.I.clear();
            if (!string.IsNullOrEmpty(currentKey)) {
                PelbeRio.BSingleton<PelbeRio.BStorage>.I.setString(currentKey, string.Empty);
            }
        }

        data = null;
        userLogined = false;

        // The control mode is written last, so it is reset to SingleTouch and kept even after
        // storage is wiped.
        PelbeRio.BSingleton<PelbeRio.BStorage>.I.setInt(LocalKey.CONTROL_KEY, (int)ControlMode.SingleTouch);
    }

    public static LocalUser getUser(string account = "") {
        // Reloads when nothing is loaded, or when a non-empty account differs from the loaded one.
        // getUser() with user "a" loaded returns "a"; getUser("b") loads "b" instead.
        if (data == null || (!string.IsNullOrEmpty(account) && account.CompareTo(data._account) != 0)) {
            loadLocalData(account);
        }

        return data;
    }

    public static void save() {
        // Requires a loaded user, because it serialises data directly.
        BSingleton<BStorage>.I.setString(currentKey, data.toJson());
    }

    /// <summary>
    /// Arguments are positional and are converted with ToString followed by Parse, so numbers and
    /// numeric strings both work. A bad value throws before save runs. For OpeEgg the order is
    /// opeType then eggId, and GetOfflineGold always sets hand to true.
    /// </summary>
    public static void HandleAction(ActionType type, params object[] args) {
        switch (type) {
            case ActionType.Login:
                ActionLogin.MessageData loginMessage = new ActionLogin.MessageData();
                loginMessage.account = args[0].ToString();
                ActionLogin.TakeAction(loginMessage);
                break;
            case ActionType.Evolution:
                ActionEvolution.MessageData evolutionMessage = new ActionEvolution.MessageData();
                evolutionMessage.type = int.Parse(args[0].ToString());
                evolutionMessage.free = bool.Parse(args[1].ToString());
                ActionEvolution.TakeAction(evolutionMessage);
                break;
            case ActionType.ChangeCity:
                ActionCity.MessageData cityMessage = new ActionCity.MessageData();
                cityMessage.cityId = int.Parse(args[0].ToString());
                ActionCity.TakeAction(cityMessage);
                break;
            case ActionType.SelectMonster:
                ActionSelectMonster.MessageData monsterMessage = new ActionSelectMonster.MessageData();
                monsterMessage.monsterId = int.Parse(args[0].ToString());
                ActionSelectMonster.TakeAction(monsterMessage);
                break;
            case ActionType.GetOfflineGold:
                ActionOffline.MessageData goldMessage = new ActionOffline.MessageData();
                goldMessage.hand = true;
                goldMessage.isDouble = bool.Parse(args[0].ToString());
                ActionOffline.TakeAction(goldMessage);
                break;
            case ActionType.GM:
                ActionGM.MessageData gmMessage = new ActionGM.MessageData();
                gmMessage.gmMsg = args[0].ToString();
                ActionGM.TakeAction(gmMessage);
                break;
            case ActionType.BattleStart:
                ActionBattleStart.MessageData battleStartMessage = new ActionBattleStart.MessageData();
                battleStartMessage.cityId = int.Parse(args[0].ToString());
                ActionBattleStart.TakeAction(battleStartMessage);
                break;
            case ActionType.BattleOver:
                // Needs a BattleResult instance; any other argument type makes result null.
                BattleResult result = args[0] as BattleResult;
                ActionBattleOver.MessageData battleOverMessage = new ActionBattleOver.MessageData();
                battleOverMessage.cityId = result.city;
                battleOverMessage.coin = result.coin;
                battleOverMessage.distance = result.distance;
                battleOverMessage.drops = result.drops;
                battleOverMessage.damages = result.damages;
                ActionBattleOver.TakeAction(battleOverMessage);

                break;
            case ActionType.ReadUserMsg:
                ActionMsgRead.MessageData msgMessage = new ActionMsgRead.MessageData();
                msgMessage.msgId = int.Parse(args[0].ToString());
                msgMessage.type = (MsgType)int.Parse(args[1].ToString());
                ActionMsgRead.TakeAction(msgMessage);
                break;
            case ActionType.RecieveReward:
                ActionGetReward.MessageData lineRewardMessage = new ActionGetReward.MessageData();
                lineRewardMessage.rewardType = (RecieveRewardType)int.Parse(args[0].ToString());
                lineRewardMessage.ext = args[1].ToString();
                ActionGetReward.TakeAction(lineRewardMessage);
                break;
            case ActionType.Buy:
                ActionBuy.MessageData buyData = new ActionBuy.MessageData();
                buyData.goodsId = int.Parse(args[0].ToString());
                ActionBuy.TakeAction(buyData);
                break;
            case ActionType.UpgradeMonster: {
                    ActionUpgradeMonster.MessageData message = new ActionUpgradeMonster.MessageData();
                    message.monsterId = int.Parse(args[0].ToString());
                    ActionUpgradeMonster.TakeAction(message);
                }
                break;
            case ActionType.FeedMonster: {
                    ActionFeed.MessageData message = new ActionFeed.MessageData();
                    message.monsterId = int.Parse(args[0].ToString());
                    message.index = int.Parse(args[1].ToString());

                    ActionFeed.TakeAction(message);
                }
                break;
            case ActionType.ComposeItem: {
                    ActionCompose.MessageData message = new ActionCompose.MessageData();
                    message.itemId = int.Parse(args[0].ToString());
                    ActionCompose.TakeAction(message);
                }
                break;
            case ActionType.OpeEgg: {
                    ActionOpeEgg.MessageData message = new ActionOpeEgg.MessageData();
                    message.opeType = int.Parse(args[0].ToString());
                    message.eggId = int.Parse(args[1].ToString());

                    ActionOpeEgg.TakeAction(message);
                }
                break;
            case ActionType.CheckGift: {
                    ActionGift.TakeAction();
                }
                break;
            case ActionType.Guide: {
                    ActionGuide.MessageData message = new ActionGuide.MessageData();
                    message.guideType = (GuideType)int.Parse(args[0].ToString());

                    ActionGuide.TakeAction(message);
                }
                break;
            // PropChange runs no action, but still reaches the save below.
            case ActionType.PropChange:
                break; 
            default:
                break;
        }

        // Every call saves, including unknown types and failed actions, so changes made before a
        // failure are stored too.
        save();
    }
}
