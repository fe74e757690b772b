/*
 * One row of MonsterCell children in the monster grid. SetRowInfo maps the cells onto a slice of
 * the shared list. Every row listens for the monster-cell touch event, so selection is kept
 * consistent across all rows.
 */
using System.Collections.Generic;
using Table;
using FairyGUI;
using FairyGUI.Utils;
using PelbeRio;

public class CellRow : GComponent {

    private List<MonsterCell> cells;
    public int Len;
    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        GList list = GetChild("list").asList;
        cells = new List<MonsterCell>();
        for (int i = 0; i < list.numChildren; i++) {
            cells.Add(list.GetChildAt(i) as MonsterCell);
        }
        Len = cells.Count;
        BSingleton<BEventMgr>.I.addEvent(GameEvent.UIOnTouchMonsterCell, this, OnTouchCell);
    }

    private void OnTouchCell(object data)
    {
        int id = int.Parse(data.ToString());
        if (id > 0)
        {
            foreach (MonsterCell item in cells)
            {
                // Every cell in every row is updated, so only the touched monster stays selected;
                // ids of 0 or less leave selection unchanged.
                item.selected = id == item.MonsterId;
            }
        }
    }

    public void SetRowInfo(UIId uiId,int index, List<TableMonster> data, int selectId = 0)
    {
        for (int i = 0; i < Len; i++)
        {
            // With Len 4, row 2 covers entries 8 to 11; cells past the end of the list get
            // MonsterId 0.
            int dataIndex = Len * index + i;
            if (dataIndex < data.Count) {
                TableMonster dataItem = data[dataIndex];
                cells[i].SetMonster(dataItem.id, uiId, selectId);
            }
            else
            {
                cells[i].MonsterId = 0;
            }
        }
    }
}
