/*
 * Claims a reward of the given type through CompReward.RecieveReward. The ext string is passed by
 * ref, and the reward list is filled by that call. On success the response carries the filled list
 * and the ext value as left by the call, it is marked Common_Succeed and property changes are
 * pushed. NetRewardRep is always sent.
 */
using System.Collections.Generic;

public class ActionGetReward {
    public class MessageData : NetMessageBase {
        public RecieveRewardType rewardType;
        public string ext;
    }

    public static bool TakeAction(MessageData message) {
        S2CRewardResponse response = new S2CRewardResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        response.rewardType = message.rewardType;

        LocalUser target = LocalData.getUser();
        CompReward tar = target._extra.GetComp<CompReward>();
        List<RewardInfo> list = new List<RewardInfo>();
        if (tar.RecieveReward(target, message.rewardType, ref message.ext, ref list, response)) {
            response.list = list;
            response.extValue = message.ext;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetRewardRep, response);
        return true;
    }

    public ActionGetReward() {

    }
}
