/*
 * Keeps a user's battle statistics, loads them from JSON and copies them into UserExtraInfo for
 * the client. BattleStart counts a started game and adds a refresh count on CompReward. BattleOver
 * counts a finished game and raises the capped super progress. It passes the distance to CompCity
 * for unlocking, grants the coin and item drops, records them as last rewards in CompReward, and
 * adds the per-building damage into the damages dictionary. After that it sends the whole battle
 * state to the client.
 */
using System;
using System.Collections.Generic;
using PelbeRio;
using Newtonsoft.Json;
using Table;
using UnityEngine;

public class CompBattle : IUserComp
{
    /// <summary>
    /// Incremented once per BattleStart call; finishedTotal is incremented once per BattleOver
    /// call.
    /// </summary>
    public int gameTotal;
    public int finishedTotal;
    /// <summary>
    /// Rises by one per BattleOver, never above GameCfg.SUPER_PROGRESS, and returns to zero only
    /// through ResetSuperProgress or SetDefaultData.
    /// </summary>
    public int superProgress;
    /// <summary>
    /// Maps each building key to the sum of all damage values reported for it across every
    /// BattleOver call.
    /// </summary>
    public Dictionary<int,int> damages;


    public override void Parse(LocalUser self, string data)
    {
        CompBattle comp = null;
        try
        {
            // If deserialization throws, the error is logged and comp stays null, so bad data
            // takes the same reset path as an empty result.
            comp = JsonConvert.DeserializeObject<CompBattle>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompBattle error! -- {0} : {1}", data, e.Message));
        }

        //如果解析异常或为空则重置数据
        if (comp == null)
        {
            SetDefaultData(self);
            return;
        }

        this.gameTotal = comp.gameTotal;
        this.finishedTotal = comp.finishedTotal;
        this.superProgress = comp.superProgress;
        // Stored data with no damages entry still gets an empty dictionary, so the merge in
        // BattleOver can add to it.
        this.damages = comp.damages ?? new Dictionary<int, int>();
    }

    public override void SetDefaultData(LocalUser self)
    {
        this.gameTotal = 0;
        this.finishedTotal = 0;
        this.superProgress = 0;
        // An existing dictionary is cleared rather than replaced, so any holder of the reference
        // handed out by GetClientInfo also sees it emptied.
        if (this.damages == null)
        {
            this.damages = new Dictionary<int, int>();
        }
        else
        {
            this.damages.Clear();
        }
    }

    public override void FreshOnLogin(LocalUser self)
    {
    }

    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra)
    {
        extra.superProgress = this.superProgress;
        extra.gameTotal = this.gameTotal;
        extra.finishedTotal = this.finishedTotal;
        // The client info receives the same dictionary reference, not a copy.
        extra.damages = this.damages;
    }

    public override UserExtraInfo GetClientInfo()
    {
        UserExtraInfo userExtraInfo = new UserExtraInfo();
        userExtraInfo.superProgress = this.superProgress;
        userExtraInfo.finishedTotal = this.finishedTotal;
        userExtraInfo.gameTotal = this.gameTotal;
        userExtraInfo.damages = damages;
        return userExtraInfo;
    }

    //战斗开始
    public bool BattleStart(LocalUser self, int cityId, NetMessageBase response)
    {
        //刷新操作
        self._extra.GetComp<CompReward>().AddRefreshCount();

        //增加游戏
        gameTotal++;

        // This always succeeds; cityId and response are not used.
        return true;
    }

    //战斗结束
    public bool BattleOver(LocalUser self, int cityId, int coin, int distance, List<int> drops,
        Dictionary<int, int> damageBuildings,
        NetMessageBase response)
    {
        // Example: if SUPER_PROGRESS were 3, the fourth finished battle raises the value to 4 and
        // the check below puts it back to 3.
        superProgress++;
        finishedTotal++;
        if (superProgress >= GameCfg.SUPER_PROGRESS)
        {
            superProgress = GameCfg.SUPER_PROGRESS;
        }

        //解锁城市
        self._extra.GetComp<CompCity>().UnlockCity(self, cityId, distance);

        //金币 
        CompReward comp = self._extra.GetComp<CompReward>();
        // Gold changes only for a positive amount, so zero or negative coin grants nothing and
        // adds no last reward.
        if (coin > 0)
        {
            self.ChangedProperty(PropertyType.Gold, coin, "战斗");
            comp.PushLastReward(BasicType.GOLD, coin);
        }

        //掉落
        if (drops != null && drops.Count > 0)
        {
            // Each id in drops adds one item, so a duplicate id adds two. The Tool update is sent
            // once, after the whole loop.
            CompBag bag = self._extra.GetComp<CompBag>();
            foreach (int drop in drops)
            {
                bag.AddItem(drop, 1);
                comp.PushLastReward(BasicType.ITEM, drop);
            }

            self.ChangedProperty(PropertyType.Tool, bag.GetClientInfo());
        }

        if (damageBuildings != null && damageBuildings.Count > 0)
        {
            // Example: damages {7:10} merged with {7:5, 9:2} becomes {7:15, 9:2}.
            foreach (KeyValuePair<int, int> kv in damageBuildings)
            {
                if (damages.ContainsKey(kv.Key))
                {
                    damages[kv.Key] += kv.Value;
                }
                else
                {
                    damages.Add(kv.Key, kv.Value);
                }
            }
        }

        // This is sent last, so the client gets counters and damages after every change above.
        self.ChangedProperty(PropertyType.Battle, GetClientInfo());
        return true;
    }

    public void ResetSuperProgress()
    {
        this.superProgress = 0;
    }
}
