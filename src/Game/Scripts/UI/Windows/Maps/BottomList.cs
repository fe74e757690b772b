/*
 * Shows a monster grid as a virtual list of rows, each row a CellRow showing four monsters.
 * UpdateList picks the data by window. The monster window shows every configured monster with
 * owned ones first; the upgrade window shows only the monsters in ClientData.monsterDic. Both
 * lists are ordered by the table's order field, and rows are rendered on demand from the shared
 * sorted list.
 */
using System;
using System.Collections.Generic;
using Table;
using FairyGUI;
using FairyGUI.Utils;
using PelbeRio;
using Game.User;

public class BottomList : GComponent
{
    private GList list;
    private int selectId;
    private UIId uiId;
    /// <summary>
    /// This list is reused between calls and read lazily by RenderRow, so it must stay in step with
    /// numItems.
    /// </summary>
    private List<TableMonster> sortedList;
    List<TableMonster> allCfg;
    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        list = GetChild("list").asList;
        sortedList = new List<TableMonster>();
    }

    private void RenderRow(int index, GObject item)
    {
        (item as CellRow).SetRowInfo(uiId, index, sortedList, selectId);
    }

    public void UpdateList(UIId uiId, int selectId = 0)
    {
        this.uiId = uiId;
        this.selectId = selectId;
        if (allCfg == null)
        {
            allCfg = DataCache.GetTable<TableMonster>();
        }
        int count = 0;
        int len = 0;
        if (uiId == UIId.Monster)
        {
            len = allCfg.Count;
            // The table copy is rebuilt only when its size changed, but it is re-sorted on every
            // call because ownership can change.
            if (sortedList.Count != len)
            {
                sortedList.Clear();
                foreach (TableMonster cfg in allCfg)
                {
                    sortedList.Add(cfg);
                }
            }
            sortedList.Sort((l, r) =>
            {
                bool lOwn = BSingleton<ClientData>.I.CheckOwnMonster(l.id);
                bool rOwn = BSingleton<ClientData>.I.CheckOwnMonster(r.id);
                if (lOwn)
                {
                    if (rOwn)
                    {
                        // Owned monsters come before unowned ones, then sort by ascending order
                        // inside each group.
                        return l.order - r.order;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if (rOwn)
                    {
                        return 1;
                    }
                    else
                    {
                        return l.order - r.order;
                    }
                }
            });
            
        }
        else if (uiId == UIId.Upgrade)
        {
            Dictionary<int, MonsterInfo> data = BSingleton<ClientData>.I.monsterDic;
            len = data.Count;
            sortedList.Clear();
            foreach (var kvp in data)
            {
                // Each owned id is looked up in the monster table.
                sortedList.Add(DataCache.GetTableData<TableMonster>((TableMonster t) => { return t.id == kvp.Key; }));
            }
            sortedList.Sort((l, r) => { return l.order - r.order; });
        }
       

        
        // Rounds up to whole rows of four: 10 monsters give 10 % 4 = 2, so 10 / 4 + 1 = 3 rows.
        // CellRow fills Len cells per row, so its cell count must also be four. For any other
        // window len stays 0 and the list shows no rows.
        count = len %4;
        count = count == 0 ? len / 4 : len / 4+1;

        list.SetVirtual();
        list.itemRenderer = RenderRow;
        list.numItems = count;
    }
}
