/*
 * Handles a buy request locally. The user's shop component tries the purchase, and a buy response
 * is sent back whether or not it succeeds.
 */
using Table;
using GameLogic;

public class ActionBuy {
    public class MessageData : NetMessageBase {
        public int goodsId;
    }

    public static bool TakeAction(MessageData message) {
        S2CBuyResponse response = new S2CBuyResponse();
        // Starts as failure (code 1), so when BuyGoods returns false the client gets an error
        // without the goods id.
        response.SetActionError(1, "");

        LocalUser target = LocalData.getUser();
        CompShop shop = target._extra.GetComp<CompShop>();
        if (shop.BuyGoods(target, message.goodsId, response)) {
            response.goodsId = message.goodsId;

            response.SetActionError(0, "");

            target.SendPropChange();
        }

        target.SendMessage(GameEvent.NetBuyGoodsRep, response);
        return true;
    }

    public ActionBuy() {

    }
}
