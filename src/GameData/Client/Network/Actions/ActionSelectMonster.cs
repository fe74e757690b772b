/*
 * Makes a monster the local user's current one through CompMonster.ChangeMonster. On success it
 * echoes monsterId, marks Common_Succeed and pushes property changes. On failure the preset
 * Common_Error stays. The response always goes out as NetChangeMonsterRep.
 */
using GameLogic;

public class ActionSelectMonster {
    public class MessageData : NetMessageBase {
        public int monsterId;
    }

    public static bool TakeAction(MessageData message) {
        S2CChangeMonsterResponse response = new S2CChangeMonsterResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompMonster monster = target._extra.GetComp<CompMonster>();
        if (monster.ChangeMonster(target, message.monsterId, response)) {
            response.monsterId = message.monsterId;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetChangeMonsterRep, response);
        return true;
    }

    public ActionSelectMonster() {

    }
}
