/*
 * Row of two egg cells that maps a row index onto ClientData's egg list.
 */
using System;
using PelbeRio;
using FairyGUI;
using Game.User;
using UnityEngine;

/// <summary>
/// 怪物蛋列表行
/// </summary>
public class EggRow : GComponent
{
    public GList list;

    public override void ConstructFromXML(FairyGUI.Utils.XML xml)
    {
        base.ConstructFromXML(xml);
        this.list = this.GetChild("list").asList;
    }

    // 设置行的显示
    public void SetRowIndex(int index, EggUI ui)
    {
        var eggList = ClientData.I.eggList;
        // Cell i shows egg index*2+i: row 3 shows eggs 6 and 7, and with 7 eggs the second cell is
        // hidden and reset with null. The list needs two EggCell children.
        for (int i = 0; i < 2; ++i)
        {
            var cell = this.list.GetChildAt(i) as EggCell;
            int c_index = index * 2 + i;
            if(c_index < eggList.Count)
            {
                EggInfo data = eggList[c_index];
                cell.visible = true;
                cell.UpdateEggCell(data);
            }
            else
            {
                cell.visible = false;
                cell.UpdateEggCell(null);
            }
        }
	}
}
