/*
 * Runs an evolution of the given type, optionally free, through CompUpgrade.Evolution. Only on
 * success is the type echoed, the result set to Common_Succeed and property changes pushed. The
 * response goes out through NetEvolutionRep in every case.
 */
using GameLogic;

public class ActionEvolution {
    public class MessageData : NetMessageBase {
        public int type;
        public bool free;
    }

    public static bool TakeAction(MessageData message) {
        S2CEvolutionResponse response = new S2CEvolutionResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompUpgrade upgrade = target._extra.GetComp<CompUpgrade>();
        if (upgrade.Evolution(target, message.type, message.free, response)) {
            response.type = message.type;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetEvolutionRep, response);
        return true;
    }

    public ActionEvolution() {

    }
}
