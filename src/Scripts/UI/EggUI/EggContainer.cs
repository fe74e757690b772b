/*
 * One egg incubation slot: it shows the egg icon, a hatching countdown, a cooldown for the video
 * speed-up, and speed-up and finish buttons. SetInfo works out the remaining seconds from the
 * table time, the time elapsed since start and the server's reduction. The owning window then
 * calls UpdateContainer every frame with dt, which ticks both timers and picks the stateCtr page.
 * Events refresh the slot on finish tips, play an animation or clear the reduction on egg
 * responses, and recompute the ad cooldown after a video. The static isGuideEgg flag is shared by
 * all containers and marks the tutorial egg.
 */
using DG.Tweening;
using PelbeRio;
using PelbeRio.Extend;
using Games.Data;
using FairyGUI;
using FairyGUI.Utils;
using Game.Config;
using Game.User;
using Table;
using UnityEngine;

// 蛋容器
public class EggContainer:GComponent
{
	//[[蛋容器状态状态机
	Controller stateCtr;
    //]]
    GTextField timeText;
    GButton btnSpeedUp;
    GButton btnFinish;

    EggInfo eggInfo;
    GLoader eggLoader;
    Sequence eggAni;
    GTextField txtCd;
    /// <summary>
    /// Accumulates dt so that costTime drops by one whole second at a time.
    /// </summary>
    float time = 0;
    int costTime;
    /// <summary>
    /// Reduction latched on the first SetInfo only (guarded by changeFlag), and updated again once
    /// the roll-down ends.
    /// </summary>
    float reduceTime;
    /// <summary>
    /// Remaining time before the latched reduction is applied, counted down 600 per update to show
    /// the time rolling down to costTime.
    /// </summary>
    float preTime;
    double diff;
    bool changeFlag = false;
    double adDiff;
    double leftTime;
    float timer = 0;
    public static bool isGuideEgg;
    bool TimeSwitch = true;

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        btnSpeedUp = GetChild("btn_speed_up").asButton;
        btnFinish = GetChild("btn_finish").asButton;
        eggLoader = GetChild("egg_loader").asLoader;
        timeText = GetChild("title").asTextField;
        txtCd = GetChild("txt_cdtime").asTextField;

        stateCtr = GetController("state");
        // Page 0 is the empty-slot look.
        stateCtr.SetSelectedIndex(0);

        btnSpeedUp.onClick.Add(OnTouchSpeedUp);
        btnFinish.onClick.Add(OnTouchFinish);

        BEventMgr.I.addEvent(GameEvent.UIEggFinishTip, this, CheckEggState);
        BEventMgr.I.addEvent(GameEvent.NetEggRep, this, TimeReduce);
        BEventMgr.I.addEvent(GameEvent.UIUpdateVideo, this, UpdateVideoTime);
    }

    void UpdateVideoTime()
    {
        adDiff = Util.GetDiffSeconds(ClientData.I.LastWatchSpeedTime);
        // Seconds until the video cooldown ends; zero or less means a video can be watched.
        leftTime = GameCfg.WATCH_VIDEO_CD - adDiff;
    }

    void CheckEggState()
    {
        UpdateContainer();
    }

    public void SetInfo(EggInfo info)
    {
        adDiff = Util.GetDiffSeconds(ClientData.I.LastWatchSpeedTime);
        leftTime = GameCfg.WATCH_VIDEO_CD - adDiff;
        eggInfo = info;
        if (eggInfo != null)
        {
            diff = Util.GetDiffSeconds(info.startTime);

            TableEgg cfg = DataCache.GetTableData<TableEgg>((t) =>
            {
                return t.id == info.id;
            });
            eggLoader.url = GameCfg.EGG_ICON_PATH_2 + cfg.id;
            eggLoader.SetPivot(0.5f, 0.5f, true);
            eggLoader.SetScale(0.7f, 0.7f);
            costTime = cfg.time;
            // Example: table time 3600, 600 s elapsed, latched reduction 300, new reduction 1500:
            // costTime ends at 1500 and preTime at 2700, so updates show 2700, 2100 and then hand
            // over at 1500.
            costTime -= (int)diff;

            if (!changeFlag)
            {
                reduceTime = eggInfo.reduceTime;
                changeFlag = true;
            }
            preTime = costTime - reduceTime;
            costTime -= (int)eggInfo.reduceTime;
            
            txtCd.text = TimeDis((int)leftTime);
        }
    }

    void TimeReduce(object data)
    {
        var msg = Util.NetObjToClient<S2CEggResponse>(data);
        // A successful speed-up of this egg plays a one-shot spine animation inside the less_time
        // graph.
        if (msg != null && msg.result == 0 && msg.opeType == EggOpeType.Speed && eggInfo != null && eggInfo.id == msg.eggId)
        {
            var lessTime = this.GetChild("less_time") as GGraph;

            GameObject spineObj = BSingleton<SpineFactory>.I.GetSpineObject(City.RES_SPINE_EGGTIME);
            var spine = spineObj.GetComponent<Spine.Unity.SkeletonAnimation>();
            spine.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_TOP;
            spine.state.SetAnimation(0, "animation", false);
            var lessTimeWrapper = new GoWrapper(spineObj);
            lessTimeWrapper.SetScale(100,100);
            lessTime.SetNativeObject(lessTimeWrapper);
        }
        if (msg != null && msg.result == 0 && msg.opeType == EggOpeType.Finish && eggInfo != null && eggInfo.id == msg.eggId)
        {
            // A finished egg drops the latched reduction.
            this.reduceTime = 0;
        }
    }

    /// <summary>
    /// Checks in order: no egg shows page 0, the guide egg page 4, a finished egg page 2; a running
    /// egg may first roll its displayed time down.
    /// </summary>
    public void UpdateContainer(float dt = 0)
    {
        if (eggInfo == null)
        {
            stateCtr.SetSelectedIndex(0);
            return;
        }
        else if (isGuideEgg)
        {
            stateCtr.SetSelectedIndex(4);
            return;
        }
        else if (eggInfo.state == EggState.Finish)
        {
            stateCtr.SetSelectedIndex(2);
            return;
        }
        else if (eggInfo.state == EggState.Running)
        {
            // While preTime is more than a second above costTime, the roll-down text is shown and
            // TimeSwitch keeps the normal countdown from overwriting it.
            if (preTime - 1 > costTime)
            {
                TimeSwitch = false;
                var str = TimeDis((int)preTime);
                timeText.text = str;

                preTime -= 600;
            }
            else
            {
                TimeSwitch = true;
                // Roll-down done: latch the current reduction so the next SetInfo gives preTime
                // equal to costTime.
                reduceTime = eggInfo.reduceTime;
            }
        }
        time += dt;

        // The leftover fraction is dropped when time resets, so costTime falls by at most one per
        // call.
        if (time >= 1)
        {
            if (eggInfo.state == EggState.Running)
            {
                costTime--;
            }
            time = 0;
        }

        leftTime -= dt;
        timer += dt;
        // While hatching, page 3 shows during the video cooldown and page 1 after it; when
        // costTime reaches 0, page 2 shows as for a finished egg.
        if (costTime > 0)
        {
            if (leftTime > 0)
            {
                if (timer >= 1)
                {
                    txtCd.text = TimeDis((int)leftTime);
                    timer = 0;
                }
                stateCtr.SetSelectedIndex(3);
            }
            else
            {
                stateCtr.SetSelectedIndex(1);
            }
            if (TimeSwitch)
            {
                var time = TimeDis(costTime);
                timeText.text = time;
            }
        }
        else if (costTime <= 0)
        {
            stateCtr.SetSelectedIndex(2);
        }
    }

    /// <summary>
    /// Example: 3725 gives 1 h, 2 min, 5 s, so "01:02:05"; 125 gives "02:05".
    /// </summary>
    private string TimeDis(int costTime)
    {
        var costHour = costTime / 3600;
        int costMin;
        if (costHour > 0)
        {
            costMin = (costTime - 3600 * costHour) / 60;
        }
        else
        {
            costMin = costTime / 60;
        }
        var costSec = costTime % 60;
        string time;
        if (costHour == 0)
        {
            time = $"{costMin:D2}" + ":" + $"{costSec:D2}";
        }
        else
        {
            time = $"{costHour:D2}" + ":" + $"{costMin:D2}" + ":" + $"{costSec:D2}";
        }
        return time;
    }
    
    void OnTouchSpeedUp()
    {
        // The guide egg is sped up straight away with no video, and the guide flag is cleared.
        if (isGuideEgg)
        {
            NetUtils.SendOpeEgg(EggOpeType.Speed, eggInfo.id);
            isGuideEgg = false;
            return;
        }
        // In test mode a test video window stands in for the ad, and a true result sends the
        // speed-up.
        if (GameCfg.OPEN_VIDEO_TEST)
        {
            UIUtil.ShowUI(UIId.TestVideo, null, (data) =>
            {
                if (bool.Parse(data.ToString()))
                {
                    NetUtils.SendOpeEgg(EggOpeType.Speed, eggInfo.id);
                }
            });
            return;
        }

        SdkMgr.I.LogRequestVideo(VideoPosition.Speed);
        // The callback result is parsed as a bool; only true sends the speed-up request.
        ADMgr.I.PlayVideo("EggUI", (data) =>
        {
            if (bool.Parse(data.ToString()))
            {
                NetUtils.SendOpeEgg(EggOpeType.Speed, eggInfo.id);
            }
        });
    }

    void OnTouchFinish()
    {
        // Finishing also hides the guide window and clears the guide flag.
        NetUtils.SendOpeEgg(EggOpeType.Finish, eggInfo.id);
        UIUtil.HideUI(UIId.Guide);
		isGuideEgg = false;
    }
}
