using System.Collections.Generic;

public class ActionGift
{
    public static bool TakeAction() {
        S2CGiftResponse response = new S2CGiftResponse();
        response.SetActionError(1, "");

        LocalUser target = LocalData.getUser();
        List<RewardInfo> list = new List<RewardInfo>();
        bool isNew = false;
        CompReward tar = target._extra.GetComp<CompReward>();
        if (tar.CheckGiftList(target, ref list, ref isNew))
        {
            response.isNew = isNew;
            response.list = list;

            response.SetActionError(0, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetCheckGiftRep, response);
        return true;
    }


    public ActionGift() {

    }
}
