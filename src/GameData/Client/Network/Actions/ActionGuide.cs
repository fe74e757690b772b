/*
 * Advances the tutorial step for a guide type through CompGuide.GuideNext. On success the response
 * carries the guide's resulting guideIndex and guideOver, read after the advance, plus
 * Common_Succeed, and property changes are pushed. The response is always sent as NetGuideRep,
 * even when the step fails.
 */
using GameLogic;

public class ActionGuide  {
    public class MessageData : NetMessageBase {
        public GuideType guideType;
        public int value;
    }

    public static bool TakeAction(MessageData message) {
        S2CGuideResponse response = new S2CGuideResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        CompGuide guide = target._extra.GetComp<CompGuide>();
        if (guide.GuideNext(target, message.guideType, response)) {
            response.guideType = message.guideType;
            response.guideIndex = guide.guideIndex;
            response.guideOver = guide.guideOver;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetGuideRep, response);
        return true;
    }

    public ActionGuide() {

    }
}
