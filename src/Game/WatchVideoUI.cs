/*
 * Offers a video whose successful playback requests a diamond reward and closes the window.
 */
using PelbeRio;
using FairyGUI;

public class WatchVideoUI : UIWindow
{
    protected override void OnInit()
    {
        base.OnInit();
        AddButtonEvent("btn_watch", OnClickWatchVideo);
    }

    protected override void OnVideoResult(bool success)
    {
        if (success)
        {
            NetUtils.GameRecieveReward(RecieveRewardType.Diamond,"");
            CloseSelf();
        }
    }
}
