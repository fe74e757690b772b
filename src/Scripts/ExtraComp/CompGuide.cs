/*
 * Stores tutorial progress, one-shot guide flags and the like-prompt counters, with
 * GameCfg.CLOSE_GUIDE able to mark the tutorial finished. GuideNext moves the step tutorial
 * forward or marks a one-shot guide as shown. Its Like case records a shown prompt and resets the
 * battle counter that CompCity.UnlockCity raises, then the guide state is sent to the client.
 */
using System;
using PelbeRio;
using Newtonsoft.Json;
using UnityEngine;

public class CompGuide : IUserComp
{
    /// <summary>
    /// Once set, Normal guide requests are rejected.
    /// </summary>
    public bool guideOver;
    /// <summary>
    /// Step reached in the Normal guide. Any saved value above 0 marks the guide finished when
    /// loading.
    /// </summary>
    public int guideIndex;
    /// <summary>
    /// Counts like prompts shown. CompCity counts toward the first prompt at 0 and toward the
    /// second at 1.
    /// </summary>
    public int showLikeTime;
    public int showLikePlayNum; //当前达到强制提示弹窗的场次
    public bool guideOffline; //是否已经引导过离线收获
    public bool guideEgg; //是否已经引导过怪兽蛋功能

    //解码数据库解析生成临时存储实例
    public override void Parse(LocalUser self, string data)
    {
        CompGuide comp = null;
        try
        {
            comp = JsonConvert.DeserializeObject<CompGuide>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompGuide error! -- {0} : {1}", data, e.Message));
        }

        //如果解析异常或为空则重置数据
        if (comp == null)
        {
            SetDefaultData(self);
            return;
        }

        this.guideOver = comp.guideOver;
        this.guideIndex = comp.guideIndex;
        // Example: a saved guideIndex of 3 loads with guideOver true, so a half-finished guide is
        // not resumed after a reload.
        if (this.guideIndex > 0 || GameCfg.CLOSE_GUIDE)
        {
            this.guideOver = true;
        }

        this.showLikeTime = comp.showLikeTime;
        this.showLikePlayNum = comp.showLikePlayNum;
        this.guideOffline = comp.guideOffline;
        this.guideEgg = comp.guideEgg;
    }

    public override void SetDefaultData(LocalUser self)
    {
        // A fresh user starts with the guide already finished when CLOSE_GUIDE is set.
        this.guideOver = GameCfg.CLOSE_GUIDE;
        this.guideIndex = 0;
        this.showLikeTime = 0;
        this.showLikePlayNum = 0;
        this.guideOffline = false;
        this.guideEgg = false;
    }


    //同步给客户端的数据
    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra)
    {
        extra.guideOver = this.guideOver;
        extra.guideIndex = this.guideIndex;
        extra.showLikeTime = this.showLikeTime;
        extra.showLikePlayNum = this.showLikePlayNum;
        extra.guideOffline = this.guideOffline;
        extra.guideEgg = this.guideEgg;
    }

    public override UserExtraInfo GetClientInfo()
    {
        UserExtraInfo userExtraInfo = new UserExtraInfo();
        userExtraInfo.guideOver = this.guideOver;
        userExtraInfo.guideIndex = this.guideIndex;
        userExtraInfo.showLikeTime = this.showLikeTime;
        userExtraInfo.showLikePlayNum = this.showLikePlayNum;
        userExtraInfo.guideOffline = this.guideOffline;
        userExtraInfo.guideEgg = this.guideEgg;
        return userExtraInfo;
    }

    public bool GuideNext(LocalUser self, GuideType guideType, NetMessageBase response)
    {
        switch (guideType)
        {
            case GuideType.Normal:
            {
                if (guideOver)
                {
                    response.SetActionError(ActionErrorCode.Common_Error, "引导已结束");
                    return false;
                }

                // Example: if GUIDE_MAX were 3, the third Normal call sets the index to 3 and ends
                // the guide.
                guideIndex++;
                if (guideIndex >= GameCfg.GUIDE_MAX)
                {
                    guideOver = true;
                }
            }
                break;
            case GuideType.Egg:
            {
                if (guideEgg)
                {
                    // A repeat Egg or Offline request returns false with no response error and no
                    // client update.
                    return false;
                }

                guideEgg = true;
            }
                break;
            case GuideType.Offline:
            {
                //已经强制弹出过，就不弹了
                if (guideOffline)
                {
                    return false;
                }

                guideOffline = true;
            }
                break;
            case GuideType.Like:
            {
                //点赞引导
                showLikeTime++;
                showLikePlayNum = 0;
            }
                break;
            default:
            {
                // An unknown guide type fails without setting a response error.
                return false;
            }
        }

        self.ChangedProperty(PropertyType.Guide, GetClientInfo());
        return true;
    }
}
