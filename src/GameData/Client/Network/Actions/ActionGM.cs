/*
 * Runs a debug command typed as a space-separated string. The first word selects the command and
 * up to two integer arguments follow. Each branch changes one user component, reports that
 * component's new state with ChangedProperty, and sets the result. Property changes are pushed
 * only when the result is Common_Succeed, and the response is always sent through NetGMRep.
 */
using System;
using PelbeRio;
using BGame;
using GameLogic;

public class ActionGM {
    public class MessageData : NetMessageBase {
        public string gmMsg;
    }

    public static bool TakeAction(MessageData message) {
        S2CGMResponse response = new S2CGMResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        response.gmMsg = message.gmMsg;

        // An empty or null command is answered at once with Param_Invalid, so none of the code
        // below runs.
        if (string.IsNullOrEmpty(message.gmMsg)) {
            response.SetActionError(ActionErrorCode.Param_Invalid, "参数错误");
            LocalData.getUser().SendMessage(GameEvent.NetGMRep, response);
            return true;
        }

        LocalUser target = LocalData.getUser();

        // Splits on single spaces only. "<type> 1001 5" gives gmType "<type>", param1 1001 and
        // param2 5; a double space creates an empty word that fails to parse.
        string[] msgList = message.gmMsg.Split(' ');
        string gmType = msgList[0];
        int param1 = 0;
        int param2 = 0;

        if (msgList.Length > 1) {
            // A word that fails to parse is logged and leaves the parameter at 0, which the
            // branches below treat as not given.
            try {
                param1 = int.Parse(msgList[1]);
            } catch (Exception e) {
                BLog.Log(e.Message);
            }
        }

        if (msgList.Length > 2) {
            try {
                param2 = int.Parse(msgList[2]);
            } catch (Exception e) {
                BLog.Log(e.Message);
            }
        }

        if (string.Compare(gmType, GMType.AddGem) == 0) {
            // A non-positive amount leaves the preset Common_Error with an empty message.
            if (param1 > 0) {
                // The amount is passed twice to GainReward, as both of its numeric arguments.
                target._extra.GainReward(BasicType.DIAMOND, param1, param1, "gm", DataChangeReason.GM);

                response.SetActionError(ActionErrorCode.Common_Succeed, "");
            }
        } else if (string.Compare(gmType, GMType.AddGold) == 0) {
            if (param1 > 0) {
                response.SetActionError(ActionErrorCode.Common_Succeed, "");
                target._extra.GainReward(BasicType.GOLD, param1, param1, "gm", DataChangeReason.GM);
            }
        } else if (string.Compare(gmType, GMType.AddItem) == 0) {
            if (param1 <= 0) {
                response.SetActionError(ActionErrorCode.Param_Invalid, "输入道具id为空");
            } else {
                // A missing or non-positive count defaults to one item.
                if (param2 <= 0) {
                    param2 = 1;
                }

                CompBag bag = target._extra.GetComp<CompBag>();
                // AddItem returns 0 when the id has no table row, so that case is reported as
                // Common_TableInvalid.
                if (bag.AddItem(param1, param2) <= 0) {
                    response.SetActionError(ActionErrorCode.Common_TableInvalid, string.Format("道具 {0} 不存在", param1));
                } else {
                    response.SetActionError(ActionErrorCode.Common_Succeed, "");
                    target.ChangedProperty(PropertyType.Tool, bag.GetClientInfo());
                }
            }
        } else if (string.Compare(gmType, GMType.OpenAllCity) == 0) {
            CompCity city = target._extra.GetComp<CompCity>();
            city.OpenAllCity();
            response.SetActionError(ActionErrorCode.Common_Succeed, "");
            target.ChangedProperty(PropertyType.City, city.GetClientInfo());
        } else if (string.Compare(gmType, GMType.OpenAllEgg) == 0) {
            CompEgg egg = target._extra.GetComp<CompEgg>();
            egg.OpenAllEgg();
            response.SetActionError(ActionErrorCode.Common_Succeed, "");
            target.ChangedProperty(PropertyType.Egg, egg.GetClientInfo());
        } else if (string.Compare(gmType, GMType.OpenAllItem) == 0) {
            CompBag bag = target._extra.GetComp<CompBag>();
            bag.OpenAllItem();
            response.SetActionError(ActionErrorCode.Common_Succeed, "");
            target.ChangedProperty(PropertyType.Tool, bag.GetClientInfo());
        } else if (string.Compare(gmType, GMType.OpenAllMonster) == 0) {
            CompMonster monster = target._extra.GetComp<CompMonster>();
            monster.OpenAllMonster();
            response.SetActionError(ActionErrorCode.Common_Succeed, "");
            target.ChangedProperty(PropertyType.Monster, monster.GetClientInfo());
        } else if (string.Compare(gmType, GMType.OpenBattleWin) == 0) {
            // This command is recognised but always reports Common_Error.
            response.SetActionError(ActionErrorCode.Common_Error, "暂不支持，后续添加");
        } else {
            response.SetActionError(ActionErrorCode.Common_Error, "GM指令不存在");
        }

        // Failed or unknown commands skip the property push but still send the response below.
        if (response.result == ActionErrorCode.Common_Succeed) {
            target.SendPropChange();
        }
        
        target.SendMessage(GameEvent.NetGMRep, response);
        return true;
    }

    public ActionGM() {

    }
}
