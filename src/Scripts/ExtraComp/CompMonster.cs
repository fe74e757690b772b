/*
 * Keeps a user's owned monsters, each with a level, a list of fed slot indices and a new flag,
 * plus the id of the deployed monster. The default state owns the first TableMonster row. Leveling
 * takes two steps. First, FeedMonster fills slots of the cost array from
 * MonsterControl.GetUpgradeCost for the current level, and each slot uses up one CompBag item.
 * Second, UpgradeMonster needs as many fed slots as that array has entries; it then raises the
 * level and clears the fed list. UnlockMonster is called by CompEgg when an egg hatches.
 */
using System;
using System.Collections.Generic;
using PelbeRio;
using Newtonsoft.Json;
using Table;
using UnityEngine;

public class CompMonster : IUserComp
{
    /// <summary>
    /// Id of the deployed monster. ChangeMonster sets it only to an owned monster that has a table
    /// row.
    /// </summary>
    public int curMonster;
    /// <summary>
    /// AddNewMonster skips existing ids, so each monster id appears at most once.
    /// </summary>
    public List<MonsterInfo> monsterOwns;

    //解码数据库解析生成临时存储实例
    public override void Parse(LocalUser self, string data)
    {
        CompMonster comp = null;
        try
        {
            comp = JsonConvert.DeserializeObject<CompMonster>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompMonster error! -- {0} : {1}", data, e.Message));
        }

        //如果解析异常或为空则重置数据
        if (comp == null)
        {
            SetDefaultData(self);
            return;
        }

        this.curMonster = comp.curMonster;
        this.monsterOwns = comp.monsterOwns;
    }

    public override void SetDefaultData(LocalUser self)
    {
        // Needs at least one TableMonster row. The starting monster is not marked new.
        TableMonster firstOption = DataCache.GetTable<TableMonster>()[0];
        this.curMonster = firstOption.id;
        monsterOwns = new List<MonsterInfo>();
        this.AddNewMonster(firstOption.id, false);
    }

    //登录刷新社会单数据
    public override void FreshOnLogin(LocalUser self)
    {
    }

    //同步给客户端的数据
    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra)
    {
        extra.curMonster = this.curMonster;
        extra.monsterOwns = this.monsterOwns;
    }

    public override UserExtraInfo GetClientInfo()
    {
        UserExtraInfo userExtraInfo = new UserExtraInfo();
        userExtraInfo.curMonster = this.curMonster;
        userExtraInfo.monsterOwns = this.monsterOwns;
        return userExtraInfo;
    }

    //-----------------业务部分-------------

    public void OpenAllMonster()
    {
        foreach (TableMonster t in DataCache.GetTable<TableMonster>())
        {
            AddNewMonster(t.id, false);
        }
    }

    /// <summary>
    /// Returns false for an id that is already owned. A new monster starts at level 1 with no fed
    /// slots.
    /// </summary>
    private bool AddNewMonster(int id, bool isNew = true)
    {
        if (GetMonsterInfo(id) != null)
        {
            return false;
        }

        MonsterInfo monsterInfo = new MonsterInfo();
        monsterInfo.id = id;
        monsterInfo.level = 1;
        monsterInfo.feeded = new List<int>();
        monsterInfo.isNew = isNew;
        monsterOwns.Add(monsterInfo);
        return true;
    }

    public void UnlockMonster(LocalUser self, int id)
    {
        // Client updates and the user message happen only when a monster was really added, so
        // hatching an owned monster changes nothing.
        if (AddNewMonster(id))
        {
            self.ChangedProperty(PropertyType.Monster, GetClientInfo());
            self._extra.PushUserMessage(PropertyType.Monster, DataChangeReason.GAME, id, 0, 0, 0, "");
        }
    }

    //请求喂食
    public bool FeedMonster(LocalUser self, int monsterId, int index, NetMessageBase response)
    {
        //检查是否已经拥有该怪兽
        if (!CheckMonsterOwn(monsterId, response))
        {
            return false;
        }

        MonsterInfo monsterInfo = GetMonsterInfo(monsterId);
        if (monsterInfo.level >= GameCfg.MONSTER_MAX_LEVEL)
        {
            response.SetActionError(ActionErrorCode.Common_Error, "怪兽已满级");
            return false;
        }

        // feed[index] is the item id that slot needs. Example: with a cost of {11, 12, 12}, index
        // 1 uses one item 12.
        int[] feed = MonsterControl.GetUpgradeCost(monsterId, monsterInfo.level);
        if (index >= feed.Length)
        {
            response.SetActionError(ActionErrorCode.Common_Error, "喂食位置不合法");
            return false;
        }

        // Each slot can be fed only once per level.
        if (monsterInfo.feeded.Contains(index))
        {
            response.SetActionError(ActionErrorCode.Common_Error, "该位置已喂食");
            return false;
        }

        //检查道具
        CompBag bag = self._extra.GetComp<CompBag>();
        // The item check comes before SubItem, so a failed request takes nothing from the bag.
        if (!bag.HaveItem(feed[index], 1))
        {
            response.SetActionError(ActionErrorCode.LimitTool, "道具不足");
            return false;
        }

        //扣除道具
        bag.SubItem(feed[index], 1);
        monsterInfo.feeded.Add(index);

        self.ChangedProperty(PropertyType.Monster, GetClientInfo());
        self.ChangedProperty(PropertyType.Tool, bag.GetClientInfo());
        return true;
    }

    //请求升级
    public bool UpgradeMonster(LocalUser self, int monsterId, NetMessageBase response)
    {
        //检查是否已经拥有该怪兽
        if (!CheckMonsterOwn(monsterId, response))
        {
            return false;
        }

        MonsterInfo monsterInfo = GetMonsterInfo(monsterId);
        if (monsterInfo.level >= GameCfg.MONSTER_MAX_LEVEL)
        {
            response.SetActionError(ActionErrorCode.Common_Error, "怪兽已满级");
            return false;
        }

        var table = DataCache.GetTableData<TableMonster>(item => { return item.id == monsterId;});
        int[] feed = MonsterControl.GetUpgradeCost(monsterId, monsterInfo.level);
        // FeedMonster adds only distinct indices below feed.Length, so the count reaches the
        // length only when every slot is fed. Example: a cost of length 3 needs 3 fed entries.
        if (monsterInfo.feeded.Count < feed.Length)
        {
            response.SetActionError(ActionErrorCode.Common_Error, "条件不满足");
            return false;
        }

        monsterInfo.level++;
        // The fed list is cleared for the next level, except at max level, where it is kept and
        // both feeding and upgrading are refused from then on.
        if (monsterInfo.level < GameCfg.MONSTER_MAX_LEVEL)
        {
            monsterInfo.feeded.Clear();
        }

        self.ChangedProperty(PropertyType.Monster, GetClientInfo());
        return true;
    }

    //请求更换
    public bool ChangeMonster(LocalUser self, int monsterId, NetMessageBase response)
    {
        // The deployed-monster check runs before ownership is checked.
        if (curMonster == monsterId)
        {
            response.SetActionError(ActionErrorCode.Common_Error, "该怪兽已出战");
            return false;
        }

        if (CheckMonsterOwn(monsterId, response))
        {
            curMonster = monsterId;
            self.ChangedProperty(PropertyType.Monster, GetClientInfo());
            return true;
        }

        return false;
    }

    public bool LookMonster(int id)
    {
        // Returns true only on the first look, because the isNew flag is cleared here.
        MonsterInfo info = GetMonsterInfo(id);
        if (info != null && info.isNew)
        {
            info.isNew = false;
            return true;
        }

        return false;
    }


    //---------------------逻辑操作-------------------

    //检查是否拥有该怪兽
    private bool CheckMonsterOwn(int id, NetMessageBase response = null)
    {
        var table = DataCache.GetTableData<TableMonster>(item => { return item.id == id;});
        if (table == null)
        {
            if (response != null)
            {
                response.SetActionError(ActionErrorCode.Common_TableInvalid, "怪兽配置表不存在");
            }

            return false;
        }

        if (GetMonsterInfo(id) == null)
        {
            if (response != null)
            {
                response.SetActionError(ActionErrorCode.Common_Error, "尚未拥有该怪兽");
            }

            return false;
        }

        return true;
    }

    //根据ID获取怪兽信息
    public MonsterInfo GetMonsterInfo(int id)
    {
        for (int i = 0; i < monsterOwns.Count; i++)
        {
            if (monsterOwns[i].id == id)
            {
                return monsterOwns[i];
            }
        }

        return null;
    }
}
