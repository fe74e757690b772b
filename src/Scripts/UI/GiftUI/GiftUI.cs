/*
 * Gift window with three GiftItem slots filled from ClientData.giftList. Its button plays a video,
 * and a successful video requests the gift reward. When a successful gift response arrives, a coin
 * effect flies from the first slot to the main UI coin position, the window closes, and the gift
 * info is requested again.
 */
using System;
using System.Collections.Generic;
using PelbeRio;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
using Game.User;

/// <summary>
/// Help界面
/// </summary>
public class GiftUI : UIWindow
{
    private List<GiftItem> giftItemList;

    protected override void OnInit()
    {
        base.OnInit();
        giftItemList = new List<GiftItem>();
        // There are exactly three slots, item_0 to item_2; gifts past the third are not shown.
        for (int i = 0; i < 3; i++)
        {
            var giftItem = GetChildByName("item_" + i) as GiftItem;
            giftItemList.Add(giftItem);
        }
        AddButtonEvent("btn_go", OnClickWatchVideo);
    }

    protected override void OnShown()
    {
        // The response handler is added each time the window is shown.
        AddCustomEvent(GameEvent.NetRewardRep, OnGiftRep);
        var gifts = ClientData.I.giftList;
        for (int i = 0; i < this.giftItemList.Count; i++)
        {
            if (i < gifts.Count)
            {
                this.giftItemList[i].visible = true;
                this.giftItemList[i].SetGift(gifts[i]);
            }
            else
            {
                // Slots with no matching gift are hidden instead of cleared.
                this.giftItemList[i].visible = false;
            }
        }
    }

    protected override void OnVideoResult(bool success)
    {
        if (success)
        {
            NetUtils.GameRecieveReward(RecieveRewardType.Gift);
        }
    }

    private void OnGiftRep(object data)
    {
        var msg = Util.NetObjToClient<S2CRewardResponse>(data);
        if (msg != null)
        {
            // Responses for other reward types or with a nonzero result are ignored.
            if (msg.rewardType == RecieveRewardType.Gift)
            {
                if (msg.result == 0)
                {
                    BSingleton<EffectManager>.I.Fly(Utils.LocalToGRoot(giftItemList[0]), MainUI.COIN_POS);
                    CloseSelf();
                    NetUtils.CheckGiftInfo();
                }
            }
        }
    }
}
