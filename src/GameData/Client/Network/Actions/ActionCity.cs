/*
 * Switches the local user's current city through CompCity.ChangeCity. On success it echoes cityId,
 * marks Common_Succeed and pushes property changes. On failure the preset Common_Error remains.
 * The response is always sent as NetChangeCityRep.
 */
using GameLogic;
public class ActionCity {
    public class MessageData : NetMessageBase {
        public int cityId;
    }

    public static bool TakeAction(MessageData message) {
        S2CChangeCityResponse response = new S2CChangeCityResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompCity city = target._extra.GetComp<CompCity>();
        if (city.ChangeCity(target, message.cityId, response)) {
            response.cityId = message.cityId;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetChangeCityRep, response);
        return true;
    }

    public ActionCity() {

    }
}
