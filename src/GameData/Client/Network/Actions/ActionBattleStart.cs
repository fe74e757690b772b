/// <summary>
/// Starts a battle in a city for the local user through CompBattle.BattleStart. On success it
/// copies the game and finished totals into the response, marks it Common_Succeed and pushes
/// property changes. Otherwise the preset Common_Error stays, and either way the response goes out
/// through NetBattleStartRep.
/// </summary>
public class ActionBattleStart {
    public class MessageData : NetMessageBase {
        public int cityId;
    }

    public static bool TakeAction(MessageData message) {
        S2CBattleStartResponse response = new S2CBattleStartResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompBattle battle = target._extra.GetComp<CompBattle>();
        if (battle.BattleStart(target, message.cityId, response)) {
            response.cityId = message.cityId;

            response.gameTimes = battle.gameTotal;
            response.finishedTimes = battle.finishedTotal;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetBattleStartRep, response);
        return true;
    }

    public ActionBattleStart() {

    }
}
