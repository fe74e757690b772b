/*
 * Manages a user's monster eggs: the owned list, the number of open incubation slots, and an egg
 * id cached by share unlocks. An egg goes from Idle to Running when started, which assigns a slot
 * and an end time from TableEgg.time. It reaches Finish when that time passes or when watched
 * videos shorten it. It is removed on hatch, and hatching unlocks its monster through CompMonster.
 * The Finish state is recomputed against DateTime.Now on login, in GetClientInfo and before
 * hatching, not by a timer. OpeEgg handles every client operation and sends the egg state after
 * any success.
 */
using System;
using System.Collections.Generic;
using PelbeRio;
using Newtonsoft.Json;
using Table;
using UnityEngine;

public class CompEgg : IUserComp
{
    /// <summary>
    /// AddNewEgg skips existing ids, so each egg id appears at most once.
    /// </summary>
    public List<EggInfo> eggList;
    /// <summary>
    /// Count of usable incubation slots. It starts at 1 and OpenPos raises it by one, up to
    /// GameCfg.EGG_POS_MAX.
    /// </summary>
    public int opendNum;
    /// <summary>
    /// A value of -1 means nothing is cached. A share unlock stores the id here instead of adding
    /// the egg.
    /// </summary>
    public int cacheEggId;

    //解码数据库解析生成临时存储实例
    public override void Parse(LocalUser self, string data)
    {
        CompEgg comp = null;
        try
        {
            comp = JsonConvert.DeserializeObject<CompEgg>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompEgg error! -- {0} : {1}", data, e.Message));
        }

        //如果解析异常或为空则重置数据
        if (comp == null)
        {
            SetDefaultData(self);
            return;
        }

        // Stored data with no egg list still gets an empty list, so the loops over eggList can
        // run.
        this.eggList = comp.eggList ?? new List<EggInfo>();
        this.opendNum = comp.opendNum;
        this.cacheEggId = comp.cacheEggId;
    }

    public override void SetDefaultData(LocalUser self)
    {
        if (this.eggList == null)
        {
            this.eggList = new List<EggInfo>();
        }

        // The list is emptied whether it was just created or already existed.
        this.eggList.Clear();
        this.opendNum = 1;
        this.cacheEggId = -1;
    }

    //登录刷新社会单数据
    public override void FreshOnLogin(LocalUser self)
    {
        RefreshFinishState();
    }

    //刷新孵蛋已完成
    private void RefreshFinishState()
    {
        foreach (var egg in eggList)
        {
            // Local time is compared with endTime, and an egg whose end time equals now counts as
            // finished.
            if (egg.state == EggState.Running && DateTime.Compare(DateTime.Now, egg.endTime) >= 0)
            {
                egg.state = EggState.Finish;
            }
        }
    }

    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra)
    {
        extra.eggList = this.eggList;
        extra.openedNum = this.opendNum;
        extra.cacheEggId = this.cacheEggId;
    }

    public override UserExtraInfo GetClientInfo()
    {
        // Running the refresh first lets the client see eggs that finished since the last check.
        // This call changes the stored states.
        RefreshFinishState();
        UserExtraInfo userExtraInfo = new UserExtraInfo();
        userExtraInfo.eggList = this.eggList;
        userExtraInfo.openedNum = this.opendNum;
        userExtraInfo.cacheEggId = this.cacheEggId;
        return userExtraInfo;
    }

    //---------------------------操作--------------

    public void OpenAllEgg()
    {
        foreach (TableEgg t in DataCache.GetTable<TableEgg>())
        {
            AddNewEgg(t.id);
        }
    }

    //新增一个怪物蛋
    private void AddNewEgg(int id)
    {
        if (GetEggInfo(id) != null)
        {
            return;
        }

        EggInfo eggInfo = new EggInfo();
        eggInfo.id = id;
        // Incubation overwrites startTime when it starts, and endTime keeps its default until
        // then.
        eggInfo.startTime = DateTime.Now;
        eggInfo.state = EggState.Idle;
        // An index of -1 marks an egg that has no incubation slot.
        eggInfo.index = -1;
        eggInfo.isNew = true;
        eggInfo.reduceTime = 0;

        eggList.Add(eggInfo);
    }

    //是否已经拥有该怪兽蛋
    private bool HaveEgg(int id)
    {
        for (int i = 0; i < eggList.Count; i++)
        {
            if (eggList[i].id == id)
            {
                return true;
            }
        }

        return false;
    }

    //根据ID获取怪兽蛋信息
    private EggInfo GetEggInfo(int id)
    {
        for (int i = 0; i < eggList.Count; i++)
        {
            if (eggList[i].id == id)
            {
                return eggList[i];
            }
        }

        return null;
    }

    //幵放删除怪兽蛋
    public void RemoveEgg(int id)
    {
        for (int i = 0; i < eggList.Count; i++)
        {
            if (eggList[i].id == id)
            {
                // Only the first egg with the id is removed; because ids are unique, that is the
                // egg.
                eggList.RemoveAt(i);
                return;
            }
        }
    }

    //外部接口---解锁怪兽蛋
    public bool UnlockEgg(LocalUser self, int id, DataChangeReason reason, bool saveCache = false)
    {
        //已经拥有该怪兽蛋
        if (HaveEgg(id))
        {
            return false;
        }

        TableEgg table = DataCache.GetTableData<TableEgg>(item => { return item.id == id; });
        if (table == null)
        {
            return false;
        }

        self._extra.GetComp<CompMonster>().GetMonsterInfo(table.monster);
        if (saveCache)
        {
            cacheEggId = id;
        }
        else
        {
            this.AddNewEgg(id);
            // A direct unlock clears any cached share id.
            cacheEggId = -1;
            self._extra.PushUserMessage(PropertyType.Egg, reason, id, 0, 0, 0, "");
            self.ChangedProperty(PropertyType.Egg, GetClientInfo());
        }
        return true;
    }

    public bool LookEgg(int id)
    {
        EggInfo eggInfo = GetEggInfo(id);
        // Returns true only on the first look, because the isNew flag is cleared here.
        if (eggInfo != null && eggInfo.isNew)
        {
            eggInfo.isNew = false;
            return true;
        }

        return false;
    }

    //是否有空闲队列
    private int GetEmptyContainerIndex()
    {
        //是否已经
        bool[] haveEgg = new bool[GameCfg.EGG_POS_MAX];
        int haveNum = 0;
        foreach (EggInfo egg in eggList)
        {
            if (egg.state != EggState.Idle)
            {
                // An egg with an out-of-range index still counts toward haveNum but marks no slot.
                if (egg.index >= 0 && egg.index < haveEgg.Length)
                {
                    haveEgg[egg.index] = true;
                }

                haveNum++;
            }
        }

        // Example: with one egg running in slot 0 and opendNum 2, haveNum is 1, so slot 1 is
        // returned. With two eggs running the result is -1.
        int emptyIndex = -1;
        //是否满了
        if (haveNum < opendNum)
        {
            for (int i = 0; i < haveEgg.Length; i++)
            {
                if (!haveEgg[i])
                {
                    emptyIndex = i;
                    break;
                }
            }
        }

        return emptyIndex;
    }

    //请求操作
    public bool OpeEgg(LocalUser self, int eggId, int opeType, NetMessageBase response)
    {
        EggOpeType eggOpeType = (EggOpeType)opeType;
        //请求开启
        if (eggOpeType == EggOpeType.OpenPos)
        {
            // Opening a slot needs no egg id and stops once the slot count reaches EGG_POS_MAX.
            if (opendNum >= GameCfg.EGG_POS_MAX)
            {
                response.SetActionError(ActionErrorCode.Common_Error, "槽位已满");
                return false;
            }

            opendNum++;
        }
        else if (eggOpeType == EggOpeType.Share)
        {
            // The share unlock only caches the id. When it fails, false is returned without
            // setting a response error.
            if (!UnlockEgg(self, eggId, DataChangeReason.SHARE, true))
            {
                return false;
            }
        }
        else
        {
            //是否已经拥有该鸡蛋
            if (!HaveEgg(eggId))
            {
                // Start, Speed and Finish all require the egg to be in eggList, which also means
                // eggInfo below is not null.
                response.SetActionError(ActionErrorCode.Common_Error, "你尚未拥有该物品");
                return false;
            }

            var eggInfo = GetEggInfo(eggId);

            //孵化
            if (eggOpeType == EggOpeType.Start)
            {
                if (eggInfo.state != EggState.Idle)
                {
                    response.SetActionError(ActionErrorCode.Common_Error, "已经在孵化中");
                    return false;
                }

                //选择队列
                int index = GetEmptyContainerIndex();
                // A result of -1 means every allowed slot is busy.
                if (index < 0)
                {
                    response.SetActionError(ActionErrorCode.Common_Error, "位置已满", true);
                    return false;
                }

                var tableEgg =
                    DataCache.GetTableData<TableEgg>((item) => { return item.id == eggId; });
                eggInfo.startTime = DateTime.Now;
                // Example: a TableEgg time of 600 puts endTime ten minutes after startTime.
                eggInfo.endTime = eggInfo.startTime.AddSeconds(tableEgg.time);
                eggInfo.state = EggState.Running;
                eggInfo.index = index;
                eggInfo.reduceTime = 0;
            }
            //请求急速
            else if (eggOpeType == EggOpeType.Speed)
            {
                // Speeding up an egg that is not running changes nothing, yet the call still
                // succeeds and sends the egg state.
                if (eggInfo.state == EggState.Running)
                {
                    //记录观看视频
                    self._extra.GetComp<CompOffline>().RecordWatchVideo(self, false);
                    // Each video adds WATCH_REDUCE_TIME seconds to reduceTime, and endTime is
                    // recomputed from the original startTime. Example: with time 600 and a
                    // reduction of 300, the first watch gives startTime plus 300 and the second
                    // one finishes the egg.
                    eggInfo.reduceTime += GameCfg.WATCH_REDUCE_TIME;
                    var tableEgg =
                        DataCache.GetTableData<TableEgg>((item) => { return item.id == eggId; });
                    //已经结束
                    if (tableEgg.time <= eggInfo.reduceTime)
                    {
                        eggInfo.state = EggState.Finish;
                    }
                    //未结束
                    else
                    {
                        eggInfo.endTime = eggInfo.startTime.AddSeconds(tableEgg.time - eggInfo.reduceTime);
                        if (DateTime.Compare(DateTime.Now, eggInfo.endTime) >= 0)
                        {
                            eggInfo.state = EggState.Finish;
                        }
                    }
                }
            }
            //请求同步
            else if (eggOpeType == EggOpeType.Finish)
            {
                // The refresh runs first, so an egg whose time has passed can hatch even if no one
                // has asked for its state since.
                RefreshFinishState();
                if (eggInfo.state != EggState.Finish)
                {
                    response.SetActionError(ActionErrorCode.Common_Error, "尚未孵化完成");
                    return false;
                }

                var tableEgg = DataCache.GetTableData<TableEgg>((item) => { return item.id == eggId; });
                //解锁怪兽
                self._extra.GetComp<CompMonster>().UnlockMonster(self, tableEgg.monster);
                // The hatched egg leaves eggList, so HaveEgg no longer finds it and UnlockEgg can
                // add that id again.
                RemoveEgg(eggId);
            }
        }

        self.ChangedProperty(PropertyType.Egg, GetClientInfo());
        return true;
    }
}
