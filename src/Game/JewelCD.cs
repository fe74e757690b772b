/*
 * Shows how long until another diamond reward video can be watched, plus the remaining watch
 * count. OnShown computes the seconds left, either until midnight when the count has run out or
 * until the video cooldown ends, and Update counts it down, redrawing the time once per second.
 * Page 1 of stateButton means the video is available and stops the countdown; the n9 button grants
 * diamonds after a successful video.
 */
using FairyGUI;

public class JewelCD : UIWindow
{ 
    private GTextField txtCount;
    private GTextField txtTime;
    private Controller stateButton;
    /// <summary>
    /// Seconds since the last watched video, taken in OnShown.
    /// </summary>
    private double diff = 0;

    /// <summary>
    /// Collects frame time so the label is redrawn only after a full second.
    /// </summary>
    private float timer;
    private double leftTime ;

    protected override void OnInit()
    {
        base.OnInit();
        txtCount = GetTextField("txt_count");
        txtTime = GetTextField("txt_time");
        stateButton = getController("stateButton");
        AddButtonEvent("n9", OnClickWatchVideo);
    }

    protected override void OnVideoResult(bool success)
    {
        if (success)
        {
            NetUtils.GameRecieveReward(RecieveRewardType.Diamond, "");
            CloseSelf();
        }
    }

    protected override void OnShown()
    {
        timer = 0;
        diff = PelbeRio.Util.GetDiffSeconds( PelbeRio.BSingleton<Game.User.ClientData>.I.LastWatchTime);
        txtCount.text = PelbeRio.BSingleton<Game.User.ClientData>.I.LimitWatchTime.ToString();
        if (PelbeRio.BSingleton<Game.User.ClientData>.I.LimitWatchTime<=0)
        {
            System.DateTime now = System.DateTime.Now;
            // Seconds elapsed today, e.g. 23:59:30 gives 86370, leaving 30 seconds until midnight.
            int secondSum = now.Hour*3600+ now.Minute*60+ now.Second;
            leftTime = 24*3600-secondSum;
            TimeDis((int)leftTime);
            stateButton.SetSelectedIndex(0);
            if (leftTime<=0)
            {
                stateButton.SetSelectedIndex(1);
            }
        }             
        else
        {
            if (diff < GameCfg.WATCH_VIDEO_CD)
            {
                leftTime = GameCfg.WATCH_VIDEO_CD-diff;
                TimeDis((int) leftTime);
                stateButton.SetSelectedIndex(0);
            }
            else
            {
                stateButton.SetSelectedIndex(1);
            }
        }
    }
    
    
    //计算显示时间
    private void TimeDis(int costTime)
    {
        // Formats seconds as mm:ss, or hh:mm:ss from one hour up; e.g. 3725 gives hour 1, minute
        // 2, seconds 5, shown as 01:02:05.
        int hour = costTime / 3600;
        int minute = 0;
        if (hour>0)
        {
            minute = (costTime - 3600 * hour) / 60;
        }
        else
        {
            minute = costTime/60;
        }
        int seconds = costTime % 60;
        
        if (hour == 0)
        {
            txtTime.text = string.Format("{0:D2}",minute) + ":" + string.Format("{0:D2}",seconds);
        }
        else
        {
            txtTime.text = string.Format("{0:D2}",hour) + ":"+string.Format("{0:D2}",minute) + 
                                                   ":" + string.Format("{0:D2}",seconds);
        }
    }


    protected override void OnHideEnd()
    {
        timer = 0;
    }

    public override void Update(float dt, float now, int frame)
    {
        if (stateButton.selectedIndex ==1)
        {
            return;
        }
        timer += dt;
        // leftTime drops every frame, but the label shows it truncated to whole seconds at
        // one-second steps.
        leftTime -= dt;
        if (timer >= 1)
        {
            timer = 0;
            TimeDis((int)leftTime);
            if (leftTime<=0)
            {
                stateButton.SetSelectedIndex(1);                
            }
        }
        
    }
}
