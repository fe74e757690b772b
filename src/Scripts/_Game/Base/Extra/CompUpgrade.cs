/*
 * Keeps a map from upgrade type to level for a user, restored from JSON by Parse or filled from
 * the upgrade table by SetDefaultData. Evolution checks a step against the table rows and the
 * user's gold, raises the level and pushes the map to the client, while GetItemLevel reads a level
 * back.
 */
using System;
using System.Collections.Generic;
using Table;
using UnityEngine;
using Newtonsoft.Json;

public class CompUpgrade : IUserComp
{
    /// <summary>
    /// Upgrade type to level; 0 means no step has been bought yet.
    /// </summary>
    public Dictionary<int, int> upgrades;

    public override void Parse(LocalUser self, string data)
    {
        CompUpgrade comp = null;
        try
        {
            comp = JsonConvert.DeserializeObject<CompUpgrade>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompUpgrade error! -- {0} : {1}", data, e.Message));
        }

        // Data that cannot be parsed falls back to the table defaults.
        if (comp == null)
        {
            SetDefaultData(self);
            return;
        }

        upgrades = comp.upgrades;
    }

    public override void SetDefaultData(LocalUser self)
    {
        if (upgrades == null)
        {
            upgrades = new Dictionary<int, int>();
        }
        
        // The table holds a row per type and level, so the ContainsKey check adds each type once,
        // at level 0.
        upgrades.Clear();
        foreach (var item in DataCache.GetTable<TableUpgrade>())
        {
            if (!upgrades.ContainsKey(item.type))
            {
                upgrades.Add(item.type, 0);
            }
        }
    }

    public override void FreshOnLogin(LocalUser self)
    {
    }

    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra)
    {
        extra.upgrades = upgrades;
    }

    public override UserExtraInfo GetClientInfo()
    {
        return new UserExtraInfo()
        {
            upgrades = upgrades
        };
    }

    public bool Evolution(LocalUser self, int type,bool free, NetMessageBase response)
    {
        if (!upgrades.ContainsKey(type))
        {
            response.SetActionError(2);
            return false;
        }

        var lv = upgrades[type];
        
        TableUpgrade tb;
        // The price row is level 1 when at level 0, otherwise the current level: so the steps 0 to
        // 1 and 1 to 2 both charge the level 1 row's cost.
        if (lv == 0)
        {
            //获取下一等级的提升
            tb = DataCache.GetTableData<TableUpgrade>(t => t.type == type && t.level == lv + 1);
        }
        else
        {
            //当前等级
            tb = DataCache.GetTableData<TableUpgrade>(t => t.type == type && t.level == lv);
        }
        
        if (tb == null)
        {
            response.SetActionError(2);
            return false;
        }
        
        
        // No row one level up means the type is already at its cap.
        var next = DataCache.GetTableData<TableUpgrade>(t => t.type == type && t.level == lv + 1);
        if (next == null)
        {
            response.SetActionError(2, "已满级");
            return false;
        }
        
        if (!free && tb.cost > self._info.Gold)
        {
            response.SetActionError(10001);
            return false;
        }

        if (type == BasicType.HALL_OF_FAME)
        {
            self._extra.GetComp<CompOffline>().RefreshOffline(self, true);
        }
        upgrades[type]++;
        if (!free)
        {
            self.ChangedProperty<double>(PropertyType.Gold, -tb.cost);
        }
        // The same dictionary is sent, not a copy.
        self.ChangedProperty<UserExtraInfo>(PropertyType.Upgrades, GetClientInfo());

        return true;
    }

    public int GetItemLevel(int type)
    {
        int lv = 0;
        // Types missing from parsed data read as level 0 here, though Evolution rejects them.
        if (upgrades.TryGetValue(type, out lv))
        {
            return lv;
        }
        else
        {
            return 0;
        }
    }
}
