/*
 * Tracks offline gold income and a daily limit on rewarded video views for one user, stored as one
 * component of the user's extra save data. Parse restores the fields from JSON or falls back to
 * defaults. FreshOnLogin resets the video limit on a new day and then accrues offline gold.
 * RefreshOffline handles both accrual and collection: it converts whole elapsed intervals into
 * gold, moves lastCollectTime forward by those whole intervals only, and pushes the updated state
 * into the user's dirty properties.
 */
using System;
using Table;
using PelbeRio;
using UnityEngine;
using Newtonsoft.Json;

public class CompOffline : IUserComp
{
    /// <summary>
    /// Start of the partial interval not yet paid; RefreshOffline advances it by whole intervals
    /// only.
    /// </summary>
    public DateTime lastCollectTime;
    /// <summary>
    /// Gold banked by automatic refreshes but not yet claimed; set to zero on collection.
    /// </summary>
    public long offlineGold;
    public DateTime realRefreshTime;
    public DateTime lastGetJewelWatchTime; //领取特殊宝石奖励的广告时间
    public DateTime lastAccHatchWatchTime; //加速孵化的广告时间
    public int limitWatchTime; //视频次数


    /// <summary>
    /// Copies each field from a freshly deserialized instance, so a JSON error or a null result
    /// leaves the whole component at defaults rather than partly parsed.
    /// </summary>
    public override void Parse(LocalUser self, string data)
    {
        CompOffline comp = null;
        try
        {
            comp = JsonConvert.DeserializeObject<CompOffline>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompOffline error! -- {0} : {1}", data, e.Message));
        }

        if (comp == null)
        {
            SetDefaultData(self);
            return;
        }

        offlineGold = comp.offlineGold;
        lastCollectTime = comp.lastCollectTime;
        lastGetJewelWatchTime = comp.lastGetJewelWatchTime;
        lastAccHatchWatchTime = comp.lastAccHatchWatchTime;
        limitWatchTime = comp.limitWatchTime;
        realRefreshTime = comp.realRefreshTime;
    }

    /// <summary>
    /// Runs on saves loaded before the version flag was stored. It seeds realRefreshTime from
    /// lastCollectTime, restores the full video limit, and moves both watch times one day back.
    /// </summary>
    public override void SetNewVersion()
    {
        realRefreshTime = lastCollectTime;
        limitWatchTime = GameCfg.WATCH_VIDEO_LIMIT;
        lastGetJewelWatchTime = DateTime.Now.AddDays(-1);
        lastAccHatchWatchTime = DateTime.Now.AddDays(-1);
    }

    public override void SetDefaultData(LocalUser self)
    {
        offlineGold = 0;
        realRefreshTime = DateTime.Now;
        lastCollectTime = DateTime.Now;
        lastGetJewelWatchTime = DateTime.Now.AddDays(-1);
        lastAccHatchWatchTime = DateTime.Now.AddDays(-1);
        limitWatchTime = GameCfg.WATCH_VIDEO_LIMIT;
    }

    public override void FreshOnLogin(LocalUser self)
    {
        // The reset is keyed on the date of the last jewel video watch, not on the last login.
        if (!Util.IsSameDay(DateTime.Now, lastGetJewelWatchTime))
        {
            limitWatchTime = GameCfg.WATCH_VIDEO_LIMIT;
        }
        RefreshOffline(self);
    }

    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra)
    {
        extra.offlineGold = offlineGold;
        extra.lastCollectTime = lastCollectTime;
        extra.lastGetJewelWatchTime = lastGetJewelWatchTime;
        extra.lastAccHatchWatchTime = lastAccHatchWatchTime;
        extra.limitWatchTime = limitWatchTime;
        extra.realRefreshTime = realRefreshTime;
    }

    public override UserExtraInfo GetClientInfo()
    {
        return new UserExtraInfo()
        {
            offlineGold = offlineGold,
            lastCollectTime = lastCollectTime,
            lastGetJewelWatchTime = lastGetJewelWatchTime,
            lastAccHatchWatchTime = lastAccHatchWatchTime,
            limitWatchTime = limitWatchTime,
            realRefreshTime = realRefreshTime,
        };
    }

    public long RefreshOffline(LocalUser self, bool autoRefresh = true, bool isDouble = false)
    {
        long result = 0;
        var comp = self._extra.GetComp<CompCity>();
        var level = self._extra.GetComp<CompUpgrade>().GetItemLevel(BasicType.HALL_OF_FAME);
        var offlineRate = OfflineControl.GetOfflineBaseGold(comp.curCity, level);
        var currentTime = DateTime.Now;

        //特殊: 防刷方式
        double oriValue = Util.GetDiffSeconds(lastCollectTime);
        // The leftover seconds carry into the next interval. With an interval of 60 and 150
        // seconds elapsed, totalNum is 2 and realValue is 30, so lastCollectTime becomes now minus
        // 30 seconds and those 30 seconds count again later.
        int realValue = (int)oriValue % GameCfg.OFFLINE_SPACE ; 
        int totalNum = (int)Math.Floor(oriValue / GameCfg.OFFLINE_SPACE);
        
        if (realValue > 0)
        {
            lastCollectTime = Util.SecondsToTime(Util.TimeToSeconds(currentTime) - realValue);
        }
        else
        {
            lastCollectTime = currentTime;
        }

        //计算结果
        long newGain = offlineRate * totalNum;
        // Auto refresh only banks the new gain. Collection pays the banked gold plus the new gain,
        // doubled if asked, and then empties the bank.
        if (autoRefresh) //自动刷新
        {
            offlineGold += newGain;
            result = newGain;
        }
        else //领取
        {
            result = offlineGold + newGain;
            if (isDouble)
            {
                result *= 2;
            }
            BLog.Log("原本金币{0},领取金币{1},最终金币{2},领取时间{3}", self._info.Gold, result, self._info.Gold + result, lastCollectTime);
            self.ChangedProperty<long>(PropertyType.Gold, result);
            offlineGold = 0;
        }

        //同步离线数据
        self.ChangedProperty<UserExtraInfo>(PropertyType.Offline, GetClientInfo());
        return result;
    }

    /// <summary>
    /// When hand is true the gold is collected; otherwise it only accrues. Returns true when the
    /// computed amount is positive.
    /// </summary>
    public bool GetOfflineGold(LocalUser self, NetMessageBase response, bool hand, bool isDouble = false)
    {
        realRefreshTime = DateTime.Now;
        return RefreshOffline(self, !hand, isDouble) > 0;
    }

    public void RecordWatchVideo(LocalUser self, bool recordNum = false)
    {
        if (recordNum)
        {
            lastGetJewelWatchTime = DateTime.Now;
            // Clamped so repeated calls never drive the remaining count below zero.
            limitWatchTime--;
            if (limitWatchTime < 0)
            {
                limitWatchTime = 0;
            }
        }
        else
        {
            lastAccHatchWatchTime = DateTime.Now;
        }

        self.ChangedProperty<UserExtraInfo>(PropertyType.WatchLimit, GetClientInfo());
        BLog.Log("记录观看视频次数 : 剩余 " + limitWatchTime);
    }
}
