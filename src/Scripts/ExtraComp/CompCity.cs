/*
 * Records which map cities a user has opened, the best distance and cleared flag for each, and the
 * current city. The default state opens the first TableMap row. After a battle, UnlockCity stores
 * the best distance and marks a city cleared once that distance reaches the map's length. The
 * first time this happens it opens the city with the next id and unlocks that map's egg through
 * CompEgg. It then updates the CompGuide counters for the forced like prompt, based on the table
 * position of the highest opened city. ChangeCity checks the target city and runs the CompOffline
 * refresh before switching.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Table;
using UnityEngine;
using PelbeRio;

public class CompCity : IUserComp
{
    /// <summary>
    /// Id of the selected TableMap entry. After the default it changes only through ChangeCity,
    /// once the checks have passed.
    /// </summary>
    public int curCity;
    /// <summary>
    /// Holds one CityInfo per opened city. OpenNewCity skips ids already present, so each id
    /// appears once.
    /// </summary>
    public List<CityInfo> cityOwns;

    //解码数据库解析生成临时存储实例
    public override void Parse(LocalUser self, string data)
    {
        CompCity comp = null;
        try
        {
            comp = JsonConvert.DeserializeObject<CompCity>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompCity error! -- {0} : {1}", data, e.Message));
        }

        //如果解析异常或为空则重置数据
        if (comp == null)
        {
            SetDefaultData(self);
            return;
        }

        this.curCity = comp.curCity;
        this.cityOwns = comp.cityOwns;
    }

    public override void SetDefaultData(LocalUser self)
    {
        // The default needs at least one TableMap row, and index 0 becomes the starting city.
        var firstOption = DataCache.GetTable<TableMap>()[0];
        this.curCity = firstOption.id;
        // The list has to exist before OpenNewCity runs, because that method appends to it.
        cityOwns = new List<CityInfo>();
        this.OpenNewCity(curCity);
    }

    //登录刷新社会单数据
    public override void FreshOnLogin(LocalUser self)
    {
    }

    //同步给客户端的数据
    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra)
    {
        extra.cityOwns = this.cityOwns;
        extra.curCity = this.curCity;
    }

    public override UserExtraInfo GetClientInfo()
    {
        UserExtraInfo userExtraInfo = new UserExtraInfo();
        userExtraInfo.cityOwns = this.cityOwns;
        userExtraInfo.curCity = this.curCity;
        return userExtraInfo;
    }


    //---------------------------业务-----------------

    public void OpenAllCity()
    {
        // Ids that are already open are skipped, so calling this again adds nothing.
        foreach (TableMap t in DataCache.GetTable<TableMap>())
        {
            OpenNewCity(t.id);
        }
    }

    //开通新城市
    private void OpenNewCity(int id)
    {
        if (GetCityInfo(id) != null)
        {
            return;
        }

        CityInfo cityInfo = new CityInfo();
        cityInfo.id = id;
        cityInfo.success = false;
        cityInfo.hisDistance = 0;

        cityOwns.Add(cityInfo);
    }

    //选择当前城市
    public bool ChangeCity(LocalUser self, int cityId, NetMessageBase response)
    {
        // Choosing the current city is rejected before any table lookup.
        if (cityId == curCity)
        {
            response.SetActionError(ActionErrorCode.Common_Error, "你已经处于该地图");
            return false;
        }

        TableMap tableMap = DataCache.GetTableData<TableMap>((item) => { return item.id == cityId; });
        if (tableMap == null)
        {
            response.SetActionError(ActionErrorCode.Common_TableInvalid, "配置表不存在");
            return false;
        }

        // A city needs both a TableMap row and an opened entry before it can be selected.
        CityInfo cityInfo = GetCityInfo(cityId);
        if (cityInfo == null)
        {
            response.SetActionError(ActionErrorCode.Common_Error, "该地图尚未解锁");
            return false;
        }

        //离线处理
        CompOffline compOffline = self._extra.GetComp<CompOffline>();
        // The offline refresh runs while curCity still holds the old city; the switch below
        // happens only after it.
        compOffline.RefreshOffline(self, true);

        curCity = cityId;
        self.ChangedProperty(PropertyType.City, GetClientInfo());
        return true;
    }

    //解锁城市
    public void UnlockCity(LocalUser self, int cityId, int distance)
    {
        var tableMap =
            DataCache.GetTableData<TableMap>((item) => { return item.id == cityId; });
        if (tableMap == null)
        {
            BLog.Log("城市ID：{0} 不存在 ", cityId);
            return;
        }

        CityInfo cityInfo = GetCityInfo(cityId);
        if (cityInfo == null)
        {
            BLog.Log("城市ID：{0} 还未解锁 ", cityId);
            return;
        }

        bool isRealized = false;
        bool unlockedNew = false;
        // With BATTLE_SUCCESS set, the reported distance is replaced by the map's full distance,
        // so every battle clears the city.
        if (GameCfg.BATTLE_SUCCESS)
        {
            distance = tableMap.distance;
        }

        // Example: hisDistance 120 with a reported 90 stays 120. A reported 150 stores 150 and
        // marks a change to send to the client.
        if (distance > cityInfo.hisDistance)
        {
            isRealized = true;
            cityInfo.hisDistance = distance;
        }

        // The test uses the stored best distance, so a city cleared earlier enters this branch on
        // every later battle. The GetCityInfo(nextId) check keeps the next city from being opened
        // twice.
        if (cityInfo.hisDistance >= tableMap.distance)
        {
            isRealized = true;
            // The next city is taken to be id + 1. If no TableMap row has that id, nothing
            // unlocks.
            int nextId = cityId + 1;
            var nextMap =
                DataCache.GetTableData<TableMap>((item) => { return item.id == nextId; });
            //解锁下一关
            if (nextMap != null && GetCityInfo(nextId) == null)
            {

                BLog.Log("解锁新地图ID:{0}", nextId);
                this.OpenNewCity(nextId);
                // The message carries the cleared cityId, not the newly opened nextId.
                self._extra.PushUserMessage(PropertyType.City, DataChangeReason.GAME, cityId, 0, 0, 0, "");

                //解锁怪兽蛋
                if (!cityInfo.success)
                {
                    // The egg is unlocked only when this city is not yet marked success. The flag
                    // is set just below, so this happens on the first clear only.
                    BLog.Log("解锁新怪兽蛋ID:{0}" ,nextMap.monster);
                    self._extra.GetComp<CompEgg>().UnlockEgg(self, nextMap.monster, DataChangeReason.GAME);
                }

                unlockedNew = true;
            }

            //是否是成功通关
            if (!cityInfo.success)
            {
                cityInfo.success = true;
            }
        }

        //通知
        if (isRealized)
        {
            self.ChangedProperty(PropertyType.City, GetClientInfo());
        }

        //请求强制点赞
        //找到最大id
        int maxId = 0;
        // Finds the highest opened city id, which is used to locate the furthest unlocked map in
        // the table.
        foreach (var city in cityOwns)
        {
            if (city.id > maxId)
            {
                maxId = city.id;
            }
        }
        //关卡站序号
        int maxIndex = DataCache.GetItemIndex<TableMap>((map) => { return map.id == maxId; }) + 1;
        //当前关卡是否解锁新序号
        //没解锁新关卡
        if (!unlockedNew || (maxIndex != GameCfg.FIRST_TIP_CITY && maxIndex != GameCfg.SECOND_TIP_CITY))
        {
            //两种场景至少展示一次
            CompGuide comp = self._extra.GetComp<CompGuide>();

            // showLikeTime is raised by GuideNext's Like case. At 0 the first prompt is counted,
            // at 1 the second, and from 2 on nothing is counted.
            int likeTime = comp.showLikeTime;
            //第一次
            if (likeTime <= 0)
            {
                //首次点赞
                if (maxIndex >= GameCfg.FIRST_TIP_CITY)
                {
                    comp.showLikePlayNum++;
                    BLog.Log("首次点赞累计场次：" + comp.showLikePlayNum);
                    self.ChangedProperty(PropertyType.Guide, comp.GetClientInfo());
                }
            }
            //第二次
            else if (likeTime < 2)
            {
                //第二次点赞
                if (maxIndex >= GameCfg.SECOND_TIP_CITY)
                {
                    comp.showLikePlayNum++;
                    BLog.Log("第二点赞累计场次：" + comp.showLikePlayNum);
                    self.ChangedProperty(PropertyType.Guide, comp.GetClientInfo());
                }
            }
        }
    }

    //------------------逻辑部分-------------------

    private CityInfo GetCityInfo(int cityId)
    {
        // A null or empty list returns null, which callers read as not opened.
        if (cityOwns == null || cityOwns.Count <= 0)
        {
            return null;
        }

        for (int i = 0; i < cityOwns.Count; i++)
        {
            if (cityOwns[i].id == cityId)
            {
                return cityOwns[i];
            }
        }

        return null;
    }
}
