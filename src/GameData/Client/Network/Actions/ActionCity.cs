using GameLogic;
public class ActionCity {
    public class MessageData : NetMessageBase {
        public int cityId;
    }

    public static bool TakeAction(MessageData message) {
        S2CChangeCityResponse response = new S2CChangeCityResponse();
        response.SetActionError(1, "");

        LocalUser target = LocalData.getUser();
        CompCity city = target._extra.GetComp<CompCity>();
        if (city.ChangeCity(target, message.cityId, response)) {
            response.cityId = message.cityId;

            response.SetActionError(0, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetChangeCityRep, response);
        return true;
    }

    public ActionCity() {

    }
}
