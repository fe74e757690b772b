/*
 * Handles a login request locally. It finds the user by account and logs it in, then sends a login
 * response with user info and extra data. It then flushes pending property changes and enters the
 * game with the user's register time.
 */
using GameLogic;

public class ActionLogin {
    public class MessageData : NetMessageBase {
        public string account;
    }

    public static bool TakeAction(MessageData message) {
        LocalUser target = LocalData.getUser(message.account);
        target.Login();

        S2CLoginResponse response = new S2CLoginResponse();
        response.SetActionError((int)LoginError.None, "");
        response.info = target.ParseToUserInfo();
        response.extra = target._extra.ToClient();
        target.SendMessage(GameEvent.NetLoginRep, response);
        target.SendPropChange();

        QuickMgr.I.EnterGame(target._info.RegisterTime);
        return true;
    }

    public ActionLogin() {

    }
}
