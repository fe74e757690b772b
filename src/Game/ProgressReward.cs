/*
 * Shows the coins won in a battle, with buttons to receive them, double them through a video, or
 * open the super reward window. toMainUI is set to true on each show and cleared only when handing
 * over to SuperReward, so GAME_RESET is sent on hide unless the super reward window takes over.
 */
using PelbeRio;
using FairyGUI;

public class ProgressReward : UIWindow
{
    private GTextField iconText;
    private Controller progressCtr;
    private bool toMainUI;
    private GObject goldIcon;
    
    protected override void OnInit()
    {
        base.OnInit();
        AddButtonEvent("btn_recive", OnTouchReceive);
        AddButtonEvent("btn_double_recive", OnClickWatchVideo);
        AddButtonEvent("btn_super_reward", OnTouchSuperReward);
        progressCtr = getController("progress");
        iconText = GetTextField("txt_num");
        goldIcon = GetChildByName("n2");
    }

    protected override void OnShown()
    {
        toMainUI = true;
        var msg = Util.NetObjToClient<S2CBattleOverResponse>(_initParam);
        if (msg!=null)
        {
            iconText.text = msg.coin.ToString();
            // The response's progress value selects the controller page directly.
            progressCtr.SetSelectedIndex(msg.progress);
        }
    }

    private void OnTouchReceive()
    {
        EffectManager.I.Fly(goldIcon.LocalToGRoot(),MainUI.COIN_POS);
        NetUtils.GameRecieveReward(RecieveRewardType.Battle,"");
        CloseSelf();
    }

    protected override void OnVideoResult(bool success)
    {
        if (success)
        {
            EffectManager.I.Fly(goldIcon.LocalToGRoot(), MainUI.COIN_POS);
            NetUtils.GameRecieveReward(RecieveRewardType.Double,"");
            CloseSelf();
        }
    }

    private void OnTouchSuperReward()
    {
        toMainUI = false;
        UIUtil.ShowUI(UIId.SuperReward,_initParam);
        CloseSelf();
    }

    protected override void OnHideEnd()
    {
        if (toMainUI)
        {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_RESET);
        }
    }
}
