/*
 * Feeds a monster, using the item at the given index, through CompMonster.FeedMonster. On success
 * the response echoes monsterId, is marked Common_Succeed and property changes are pushed. Failure
 * keeps the preset Common_Error. NetFeedMonsterRep is sent either way.
 */
using GameLogic;

public class ActionFeed {
    public class MessageData : NetMessageBase {
        public int monsterId;
        public int index;
    }

    public static bool TakeAction(MessageData message) {
        S2CFeedMonsterResponse response = new S2CFeedMonsterResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompMonster monster = target._extra.GetComp<CompMonster>();
        if (monster.FeedMonster(target, message.monsterId, message.index, response)) {
            response.monsterId = message.monsterId;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetFeedMonsterRep, response);
        return true;
    }

    public ActionFeed() {

    }
}
