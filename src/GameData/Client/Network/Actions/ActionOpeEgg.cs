/*
 * Performs an operation on an egg through CompEgg.OpeEgg. The raw integer opeType is cast to
 * EggOpeType only when echoing it back after success. Success also sets eggId and Common_Succeed
 * and pushes property changes. NetEggRep is always sent.
 */
using GameLogic;

public class ActionOpeEgg {
    public class MessageData : NetMessageBase {
        public int eggId;
        public int opeType;
    }

    public static bool TakeAction(MessageData message) {
        S2CEggResponse response = new S2CEggResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompEgg egg = target._extra.GetComp<CompEgg>();
        if (egg.OpeEgg(target, message.eggId, message.opeType, response)) {
            response.opeType = (EggOpeType)message.opeType;
            response.eggId = message.eggId;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetEggRep, response);
        return true;
    }

    public ActionOpeEgg() {

    }
}
