/*
 * Closes a battle for the local user. The response is preset to Common_Error, and
 * CompBattle.BattleOver decides whether the result applies. On success the response is filled with
 * coin, drops, the battle's superProgress and the city, it is marked Common_Succeed, and property
 * changes are pushed. The response is sent through NetBattleOverRep whether the action failed or
 * succeeded.
 */
using System.Collections.Generic;

public class ActionBattleOver {
    public class MessageData : NetMessageBase {
        public int cityId;
        public int coin;
        public int distance;
        public List<int> drops;
        public Dictionary<int, int> damages;
    }

    public static bool TakeAction(MessageData message) {
        S2CBattleOverResponse response = new S2CBattleOverResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompBattle battle = target._extra.GetComp<CompBattle>();
        if (battle.BattleOver(target, message.cityId, message.coin, message.distance, message.drops, message.damages, response)) {
            response.coin = message.coin;
            response.drops = message.drops;
            response.progress = battle.superProgress;
            response.cityId = message.cityId;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetBattleOverRep, response);
        return true;
    }

    public ActionBattleOver() {

    }
}
