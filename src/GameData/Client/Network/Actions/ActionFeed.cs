using GameLogic;

public class ActionFeed {
    public class MessageData : NetMessageBase {
        public int monsterId;
        public int index;
    }

    public static bool TakeAction(MessageData message) {
        S2CFeedMonsterResponse response = new S2CFeedMonsterResponse();
        response.SetActionError(1, "");

        LocalUser target = LocalData.getUser();
        CompMonster monster = target._extra.GetComp<CompMonster>();
        if (monster.FeedMonster(target, message.monsterId, message.index, response)) {
            response.monsterId = message.monsterId;

            response.SetActionError(0, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetFeedMonsterRep, response);
        return true;
    }

    public ActionFeed() {

    }
}
