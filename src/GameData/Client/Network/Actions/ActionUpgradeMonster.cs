/*
 * Levels up a monster through CompMonster.UpgradeMonster. After success the monster's new level is
 * read back and put in the response.
 */
using GameLogic;

public class ActionUpgradeMonster {
    public class MessageData : NetMessageBase {
        public int monsterId;
    }

    public static bool TakeAction(MessageData message) {
        S2CUpgradeMonsterResponse response = new S2CUpgradeMonsterResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompMonster monster = target._extra.GetComp<CompMonster>();
        if (monster.UpgradeMonster(target, message.monsterId, response)) {
            MonsterInfo info = monster.GetMonsterInfo(message.monsterId);
            // The level is filled only if the monster can be found after the upgrade; otherwise
            // the response keeps its default level.
            if (info != null) {
                response.level = info.level;
            }
            response.monsterId = message.monsterId;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            // Both monsterId and Common_Succeed are set before the push, and NetUpgradeMonsterRep
            // is sent for failures as well.
            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetUpgradeMonsterRep, response);
        return true;
    }

    public ActionUpgradeMonster() {

    }
}
