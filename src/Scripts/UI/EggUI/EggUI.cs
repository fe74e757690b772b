/*
 * Egg incubation window: a fixed array of EggContainer slots, a virtual list of EggRow rows for
 * the player's eggs, and two buttons that open a slot through a video. UpdateEgg runs on show and
 * on UIUpdateEgg. It sets containerState to the opened slot count, sizes the list at two eggs per
 * row, gives each egg to the slot in its index and clears slots left without an egg. Update passes
 * the frame dt to the opened containers and brings the guide back while the guide egg is pending.
 */
using System.Collections.Generic;
using PelbeRio;
using Game.Config;
using FairyGUI;
using FairyGUI.Utils;
using Game.User;
using UnityEngine;

public class EggUI : UIWindow
{
    //[[页面状态机
    private Controller containerState;
    private Controller listState;
    //]]
    EggContainer[] eggContainer = new EggContainer[GameCfg.EGG_POS_MAX];
    List<EggCell> allCell = new List<EggCell>();
    private GList eggList;
    /// <summary>
    /// Scratch flags marking the slots filled in the current UpdateEgg pass; they are reset right
    /// after so the next pass starts clear.
    /// </summary>
    bool[] states = new bool[GameCfg.EGG_POS_MAX];
    float time = 0;

    protected override void OnInit()
    {
        base.OnInit();

        AddButtonEvent("add_container_left", OnClickWatchVideo); // 免费获得按钮
        AddButtonEvent("add_container_right", OnClickWatchVideo); // 免费获得按钮
        eggList = GetList("list");
        this.containerState = this.getController("containerState");
        this.listState = this.getController("list_state");

        for (int i = 0; i < GameCfg.EGG_POS_MAX; i++)
        {
            eggContainer[i] = GetChildByName("eggContainer_" + i) as EggContainer;
        }
        
        this.containerState.SetSelectedIndex(1);

        this.allCell.Clear();
        for (int i = 0; i < GameCfg.EGG_POS_MAX; i++)
        {
            states[i] = false;
        }
    }

    protected override void OnShown()
    {
        // The guide points at the list position, with half the first row's width and its full
        // height.
        if (ClientData.I.CheckGuideEgg())
	    {
	    	var upBtn = eggList.GetChildAt(0);
	    	var pos = eggList.position;
	    	var firstCell = (upBtn as EggRow).list.GetChildAt(0);
	    	UIUtil.ShowUI(UIId.Guide, new GuideParam(pos, upBtn.width/2, upBtn.height));
	    }

        BEventMgr.I.addEvent(GameEvent.UIUpdateEgg, this, UpdateEgg);
        UpdateEgg();
    }

    //列表循环事件
    private void RenderItem(int index, GObject item)
    {
        (item as EggRow).SetRowIndex(index, this);
    }
    void UpdateEgg()
    {
        this.containerState.SetSelectedIndex(ClientData.I.OpenedNum);

        var eggList = ClientData.I.eggList;
        if (eggList.Count == 0)
        {
            this.listState.SetSelectedIndex(0);
        }
        else
        {
            this.listState.SetSelectedIndex(1);
        }

        int count = eggList.Count;
        // Rows are count / 2 rounded up: 5 eggs give 3 rows, 4 give 2.
        int rowCount = count % 2;
        if(rowCount == 0)
        {
            rowCount = count / 2;
        }
        else
        {
            rowCount = count / 2 + 1;
        }
        
        // Each row is drawn by RenderItem, which passes the row index and this window to the
        // EggRow.
        this.eggList.SetVirtual();
        this.eggList.itemRenderer = this.RenderItem;
        this.eggList.numItems = rowCount;

        for (int i = 0; i < eggList.Count; i++)
        {
            if (i < count)
            {
                var eggInfo = eggList[i];
				// An egg whose index is outside the slot array is skipped, so that slot is cleared
				// below.
				if (eggInfo.index >= 0 && eggInfo.index < eggContainer.Length)
				{
					states[eggInfo.index] = true;
                	eggContainer[eggInfo.index].SetInfo(eggInfo);
					BLog.Log("怪物蛋槽位：" + eggInfo.index);
				}
            }
        }
        for (int i = 0; i < states.Length; i++)
        {
            if (!states[i])
            {
                eggContainer[i].SetInfo(null);
            }
            else
            {
                states[i] = false;
            }
        }
    }

    protected override void OnVideoResult(bool success)
    {
		if (success)
        {
            // A successful video opens a new egg slot.
            NetUtils.SendOpeEgg(EggOpeType.OpenPos, 0);
        }
    }

    public override void Update(float dt, float now, int frame)
    {
        // Only slots 0 to OpenedNum - 1 are ticked.
        for (int i = 0; i < ClientData.I.OpenedNum; i++)
        {
            eggContainer[i].UpdateContainer(dt);
        }

		// If the guide window is closed while the guide egg is pending, it is shown again each
		// frame, pointing at the first container.
		if (EggContainer.isGuideEgg && !UIUtil.CheckUIOpen(UIId.Guide))
		{
			UIUtil.ShowUI(UIId.Guide, new GuideParam(eggContainer[0].position, eggContainer[0].width, eggContainer[0].height));
		}
    }
}
