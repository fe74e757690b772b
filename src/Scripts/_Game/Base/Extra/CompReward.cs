/*
 * Holds the rewards of the last action so they can later be doubled or used in a lottery, plus a
 * gift list that is rebuilt from time to time; RecieveReward settles both. Rewards are granted
 * through LocalUserExtra.GainReward, copied into the caller's list for the client, and then
 * cleared so each can be claimed once. CheckGiftList rebuilds the gift list when giftRefreshValue
 * reaches GIFT_REFRESH_NUM. Because SetDefaultData and FreshOnLogin set the counter to that value,
 * the next check after either one rebuilds the list.
 */
using System;
using System.Collections.Generic;
using Table;
using UnityEngine;
using Newtonsoft.Json;

public class CompReward : IUserComp
{
    /// <summary>
    /// Filled by PushLastReward; RecieveReward either pays these entries out or drops them.
    /// </summary>
    public List<RewardInfo> lastReward;

    public int giftRefreshValue;
    public List<RewardInfo> giftList;


    public override void SetDefaultData(LocalUser self)
    {
        if (lastReward == null)
        {
            lastReward = new List<RewardInfo>();
        }

        if (giftList == null)
        {
            giftList = new List<RewardInfo>();
        }

        giftRefreshValue = GameCfg.GIFT_REFRESH_NUM;
    }

    public override void FreshOnLogin(LocalUser self)
    {
        if (lastReward == null)
        {
            lastReward = new List<RewardInfo>();
        }

        if (giftList == null)
        {
            giftList = new List<RewardInfo>();
        }

        giftRefreshValue = GameCfg.GIFT_REFRESH_NUM;
    }

    public void ResetLastReward()
    {
        lastReward.Clear();
    }

    public void ResetGiftReward()
    {
        giftList.Clear();
    }

    public void PushLastReward(int tp, int v, int c = 1)
    {
        lastReward.Add(new RewardInfo() {type = (RewardType) tp, value = v, num = c});
    }

    /// <summary>
    /// Returns true only when something was granted or unlocked; the Battle case clears lastReward
    /// and still returns false. etc receives the lottery multiplier as text, and list receives what
    /// the client should show.
    /// </summary>
    public bool RecieveReward(LocalUser self, RecieveRewardType type, ref string etc, ref List<RewardInfo> list, NetMessageBase response)
    {
        var ret = false;
        switch (type)
        {
            case RecieveRewardType.Double:
            {
                if (lastReward != null && lastReward.Count > 0)
                {
                    var reason = DataChangeReason.AD_DOUBLE;
                    foreach (var item in lastReward)
                    {
                        // Each stored reward is granted a second time with the AD_DOUBLE reason,
                        // then copied to the client list before the reset.
                        self._extra.GainReward((int)item.type, item.value, item.num, "doublereward", reason);
                    }
                    
                    PushLastToClientList(ref list);

                    ResetLastReward();
                    ret = true;
                }
            }
                break;
            case RecieveRewardType.Lottery:
            {
                if (lastReward != null && lastReward.Count > 0)
                {
                    var reason = DataChangeReason.LOTTERY;
                    //计算倍数
                    var mul = LotteryControl.Lottery();

                    foreach (var item in lastReward)
                    {
                        if(item.type == RewardType.Gold)
                        {
                            // Only the first gold entry is boosted, by value times (mul - 1). With
                            // value 100 and mul 3 the extra grant is 200, so the original 100 plus
                            // this comes to 300. All other entries are dropped at the reset below.
                            int gold = item.value * (mul - 1);
                            self._extra.GainReward(BasicType.GOLD, gold, 1,"lottery",reason);
                            list.Add(new RewardInfo(){type = RewardType.Gold, value = gold, num = 1,});
                            break;
                        }
                    }
                    ResetLastReward();
                    ret = true;
                    etc = mul.ToString();
                   
                    {
                        // A lottery claim also resets the battle super progress and syncs the
                        // battle state.
                        var comp = self._extra.GetComp<CompBattle>();
                        comp.ResetSuperProgress();
                        self.ChangedProperty<UserExtraInfo>(PropertyType.Battle, comp.GetClientInfo());
                    }
                }
            }
                break;
            case RecieveRewardType.Gift:
            {
                if (giftList != null && giftList.Count > 0)
                {
                    var reason = DataChangeReason.GIFT;
                    foreach (var item in giftList)
                    {
                        self._extra.GainReward((int) item.type, item.value, item.num,"giftReward", reason);
                    }

                    // The same objects are added before giftList is cleared, so the caller's list
                    // still holds them afterwards.
                    foreach (var item in giftList)
                    {
                        list.Add(item);
                    }

                    ret = true;
                    ResetGiftReward();
                    self.ChangedProperty<UserExtraInfo>(PropertyType.Gift, GetClientInfo());
                }
            }
                break;
            case RecieveRewardType.ShareEgg:
            {
                var comp = self._extra.GetComp<CompEgg>();
                if (comp.cacheEggId > 0)
                {
                    ret = comp.UnlockEgg(self, comp.cacheEggId, DataChangeReason.SHARE, false);
                }
            }
                break;
            case RecieveRewardType.Diamond:
            {
                var reason = DataChangeReason.WATCH_VIDEO;
                // The count argument has no effect here, because GainReward uses it only for
                // items.
                self._extra.GainReward(BasicType.DIAMOND, GameCfg.WATCH_GET_DIAMOND, GameCfg.WATCH_GET_DIAMOND, "watchVedio", reason);
                ret = true;
                // Passing true marks this as a jewel video, which uses up one of the day's views.
                self._extra.GetComp<CompOffline>().RecordWatchVideo(self, true);
            }
                break;
            case RecieveRewardType.Battle:
            {
                ResetLastReward();
            }
                break;
        }

        return ret;
    }

    public void PushLastToClientList(ref List<RewardInfo> list)
    {
        for (int i = 0; i < lastReward.Count; i++)
        {
            list.Add(new RewardInfo() { type = lastReward[i].type, value = lastReward[i].value, num = lastReward[i].num});
        }
    }

    public void AddRefreshCount()
    {
        ++giftRefreshValue;
    }

    public bool CheckGiftList(LocalUser self, ref List<RewardInfo> list, ref bool isNew)
    {
        // Rebuilds once each time the counter reaches the threshold; otherwise the existing list
        // is returned unchanged.
        if (giftRefreshValue >= GameCfg.GIFT_REFRESH_NUM)
        {
            if (giftList == null)
            {
                giftList = new List<RewardInfo>();
            }
            giftList.Clear();
            giftRefreshValue = 0;
            isNew = true;
            var dic = self._extra.GetComp<CompUpgrade>().upgrades;
            int maxType = 0;
            int maxLv = 0;
            // Picks the upgrade with the highest level, and ties keep the first one found. If no
            // level is above zero, type 0 and level 0 are passed on.
            foreach (var item in dic)
            {
                if (item.Value > maxLv)
                {
                    maxType = item.Key;
                    maxLv = item.Value;
                }
            }

            var gold = ShopControl.CalRewardGold(maxType, maxLv);
            // The gold entry carries the amount in both value and num.
            giftList.Add(new RewardInfo() {type = RewardType.Gold, value = gold, num = gold});
            foreach (var item in LotteryControl.RandomGiftList())
            {
                giftList.Add(item);
            }
            self.ChangedProperty<UserExtraInfo>(PropertyType.Gift, GetClientInfo());
        }
        
        foreach (var item in giftList)
        {
            list.Add(item);
        }
        // The count includes entries already in the caller's list, not only the gifts added here.
        return list.Count > 0;
    }
    public override UserExtraInfo GetClientInfo()
    {
        return new UserExtraInfo()
        {
            giftList = giftList
        };
    }
}
