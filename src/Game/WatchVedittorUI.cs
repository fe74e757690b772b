using PelbeRio;
using FairyGUI;

public class WatchVedioUI : UIWindow
{
    protected override void OnInit()
    {
        base.OnInit();
        AddButtonEvent("btn_watch", OnClickWatchVedio);
    }

    protected override void OnVedioResult(bool success)
    {
        if (success)
        {
            NetUtils.GameRecieveReward(RecieveRewardType.Diamond,"");
            CloseSelf();
        }
    }
}
