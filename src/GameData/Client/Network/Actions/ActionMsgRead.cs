/*
 * Marks a message as read through the user's message component. It then flushes any resulting
 * property changes, and sends no response of its own.
 */
using GameLogic;

public class ActionMsgRead {
    public class MessageData : NetMessageBase {
        public int msgId;
        public MsgType type;
    }

    public static bool TakeAction(MessageData message) {
        LocalUser target = LocalData.getUser();
        CompMessage msg = target._extra.GetComp<CompMessage>();
        msg.Read(target, message.msgId, message.type);

        target.SendPropChange();

        return true;
    }

    public ActionMsgRead() {

    }
}
