/*
 * Runs a rolling-digit lottery after a battle: a successful video requests a lottery reward, and
 * Update scrolls two stacked digit labels downward until the server's answer arrives and the
 * scroll slows to a stop. OnLotteryRep, fed by NetRewardRep, sets the slow phase from the
 * response's extValue. The receive button takes a doubled reward instead. Hiding restores the
 * label positions and sends GAME_RESET.
 */
using PelbeRio;
using FairyGUI;
using UnityEngine;

public class SuperRewardUI:UIWindow
{
    /// <summary>
    /// Pixels per frame in the fast phase, and also the number of fast roll-overs counted once the
    /// answer arrives.
    /// </summary>
    private readonly int defaultNum = 10;
    private GObject goldIcon;
    private Controller stateCtr;
    private GTextField goldText;
    private GComponent lotteryNode;
    private GTextField lotteryText_1;
    private GTextField lotteryText_2;
    private float initPosY_1;
    private float initPosY_2;
    private bool startFlag = false;
    private bool lotteryBack;
    /// <summary>
    /// Fast roll-overs left; it only counts down after lotteryBack is true.
    /// </summary>
    private int defaultLeft;
    /// <summary>
    /// Per-frame step of the slow phase, also reduced by one at each roll-over so the scroll slows
    /// down.
    /// </summary>
    private int effectNum;

    protected override void OnInit()
    {
        base.OnInit();
        goldIcon = GetChildByName("n6");
        stateCtr = getController("state");
        goldText = GetTextField("txt_gold");
        lotteryNode = GetChildByName("lottery").asCom;
        lotteryText_1 = lotteryNode.GetChild("txt_1").asTextField;
        lotteryText_2 = lotteryNode.GetChild("txt_2").asTextField;
        AddButtonEvent("btn_recive", OnTouchReceive);
        AddButtonEvent("btn_go", OnClickWatchVideo);
        initPosY_1 = lotteryText_1.y;
        initPosY_2 = lotteryText_2.y;
    }

    protected override void OnShown()
    {
        AddCustomEvent(GameEvent.NetRewardRep, OnLotteryRep);
        lotteryBack = false;
        stateCtr.SetSelectedIndex(0);
        goldText.text = "";
        lotteryText_1.text = "2";
        lotteryText_2.text = "1";
        startFlag = false;
        var msg = Util.NetObjToClient<S2CBattleOverResponse>(_initParam);
        if (msg!=null)
        {
            goldText.text = msg.coin.ToString();
        }
    }

    private void OnLotteryRep(object data)
    {
        var msg = Util.NetObjToClient<S2CRewardResponse>(data);
        if (msg!=null)
        {
            if (msg.rewardType == RecieveRewardType.Lottery)
            {
                lotteryBack = true;
                // e.g. an extValue of "5" sets effectNum to 4, so the slow phase moves 4, 3, 2 and
                // then 1 pixel per frame between roll-overs.
                effectNum = int.Parse(msg.extValue)-1;
            }
        }
    }

    private void OnTouchReceive()
    {
        EffectManager.I.Fly(goldIcon.LocalToGRoot(), MainUI.COIN_POS);
        NetUtils.GameRecieveReward(RecieveRewardType.Double,"");
        CloseSelf();
    }

    protected override void OnVideoResult(bool success)
    {
        if (success)
        {
            stateCtr.SetSelectedIndex(2);
            startFlag = true;
            lotteryBack = false;
            defaultLeft = defaultNum;
            NetUtils.GameRecieveReward(RecieveRewardType.Lottery,"");
        }
    }

    protected override void OnHideEnd()
    {
        lotteryText_1.y = initPosY_1;
        lotteryText_2.y = initPosY_2;
        startFlag = false;
        lotteryBack = false;
        BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_RESET);
    }

    public override void Update(float dt,float now,int frame)
    {
        if (startFlag)
        {
            if (defaultLeft>0)
            {
                lotteryText_1.y += defaultNum;
                lotteryText_2.y += defaultNum;
            }
            else
            {
                lotteryText_1.y += effectNum;
                lotteryText_2.y += effectNum;
            }
            // A roll-over happens when the upper label reaches the lower label's start: the lower
            // takes the upper's digit, the upper gets the next value, cycling 1 to 10, and both
            // snap back.
            if (lotteryText_1.y >= initPosY_2)
            {
                if (defaultLeft>0)
                {
                    if (lotteryBack)
                    {
                        defaultLeft--;
                    }
                }
                else
                {
                    effectNum--;
                }
                int lotteryNum = int.Parse(lotteryText_1.text);
                lotteryText_2.text = lotteryText_1.text;
                if (lotteryNum>9)
                {
                    lotteryNum = 0;
                }
                lotteryText_1.text = (lotteryNum+1).ToString();
                lotteryText_1.y = initPosY_1;
                lotteryText_2.y = initPosY_2;
            }

            // Stops when both the fast count and the slow step are used up, then switches state to
            // page 1.
            if (effectNum <=0 && defaultLeft<=0)
            {
                startFlag = false;
                stateCtr.SetSelectedIndex(1);
            }
        }
    }
}
