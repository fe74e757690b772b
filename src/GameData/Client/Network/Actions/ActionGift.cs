/*
 * Checks the local user's gift list through CompReward.CheckGiftList, which fills the reward list
 * and the isNew flag by ref. Both are copied into the response only on success, along with
 * Common_Succeed and a property push. NetCheckGiftRep is always sent.
 */
using System.Collections.Generic;

public class ActionGift
{
    public static bool TakeAction() {
        S2CGiftResponse response = new S2CGiftResponse();
        response.SetActionError(ActionErrorCode.Common_Error, "");

        LocalUser target = LocalData.getUser();
        List<RewardInfo> list = new List<RewardInfo>();
        bool isNew = false;
        CompReward tar = target._extra.GetComp<CompReward>();
        if (tar.CheckGiftList(target, ref list, ref isNew))
        {
            response.isNew = isNew;
            response.list = list;

            response.SetActionError(ActionErrorCode.Common_Succeed, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetCheckGiftRep, response);
        return true;
    }


    public ActionGift() {

    }
}
