/*
 * Composes one item through CompBag.ComposeItem, which checks and consumes the ingredients. On
 * success the response echoes itemId, is marked Common_Succeed and property changes are pushed.
 * NetComposeRep is always sent, carrying the error when composing failed.
 */
using GameLogic;

public class ActionCompose {
    public class MessageData : NetMessageBase {
        public int itemId;
    }

    public static bool TakeAction(MessageData message) {
        S2CComposeResponse response = new S2CComposeResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompBag bag = target._extra.GetComp<CompBag>();
        if (bag.ComposeItem(target, message.itemId, response)) {
            response.itemId = message.itemId;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetComposeRep, response);
        return true;
    }

    public ActionCompose() {

    }
}
