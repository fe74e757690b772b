/// <summary>
/// Collects offline gold through CompOffline.GetOfflineGold, which fills the response itself, given
/// the hand and isDouble flags. Success marks Common_Succeed and pushes property changes.
/// NetOfflineRep is sent whether or not collection succeeded.
/// </summary>
public class ActionOffline {
    public class MessageData : NetMessageBase {
        public bool hand;
        public bool isDouble;
    }

    public static bool TakeAction(MessageData message) {
        S2COfflineResponse response = new S2COfflineResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompOffline gold = target._extra.GetComp<CompOffline>();
        if (gold.GetOfflineGold(target, response, message.hand, message.isDouble)) {
            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetOfflineRep, response);
        return true;
    }

    public ActionOffline() {

    }
}
