/*
 * A compose window opened with a FeedInfo. It shows the target item's icon and name and up to four
 * ingredient costs from ItemControl. The produce button sends a compose request for that item.
 * When the server replies with result 0, it opens the food info window with the same FeedInfo.
 * Every reply, successful or not, closes the window, and a tool update event closes it too.
 */
using System.Collections.Generic;
using PelbeRio;
using FairyGUI;
using Table;
using UnityEngine;

public class PropSynthesis:UIWindow
{
    private Controller status;
    private List<ItemCell> propCells = new List<ItemCell>();
    private ItemCell itemCells;
    private GTextField txtFoodId;
    private GButton button;
    private FeedInfo info;
    
    protected override void OnInit()
    {
        base.OnInit();
        status = getController("status");
        button = GetButton("btn_feed");
        txtFoodId = GetTextField("txt_foodId");
        // Collects children n1 to n4 into four cells, in that order; a child that isn't an
        // ItemCell is added as null.
        for (int i = 1; i < 5; i++)
        {
            itemCells = GetChildByName("n" + i) as ItemCell;
            propCells.Add(itemCells);
        }
        AddButtonEvent("btn_produce", OnClickProduce);
    }

    public void UpdateProp(int itemId)
    {
        var items = ItemControl.GetComposeCost(itemId);
        var  itemData = DataCache.GetTableData<TableItem>((t) =>
        {
            return t.id == itemId;
        });
        button.icon = GameCfg.ITEM_ICON_PATH + itemData.pic;
        txtFoodId.text = itemData.name.ToString();
        // The status page is the ingredient count minus one, so two costs select page 1; cells
        // past the count keep whatever they showed before.
        status.SetSelectedIndex(items.Count-1);
        for (int i = 0; i < propCells.Count; i++)
        {
            if (i<items.Count)
            {
                propCells[i].SetItemCost(items[i].id, items[i].num);
            }
        }
    }

    protected override void OnShown()
    {
        info = _initParam as FeedInfo;
        if (info!=null)
        {
            UpdateProp(info.itemId);
        }
        AddCustomEvent(GameEvent.NetComposeRep,OnComposeRep);
        AddCustomEvent(GameEvent.UIUpdateTool,CloseSelf);
    }

    private void OnComposeRep(object data)
    {
        //显示喂食界面
        var msg = Util.NetObjToClient<S2CComposeResponse>(data);
        if (msg != null)
        {
            if (msg.result == 0)
            {
                if (info!=null)
                {
                    BLog.Log("合成成功，显示喂食界面");
                    UIUtil.ShowUI(UIId.FoodInfo, info);
                }
            }
        }
        CloseSelf();
    }

    protected void OnClickProduce()
    {
        // Without a FeedInfo there is nothing to compose, so the button just closes the window.
        if (info!=null)
        {
            NetUtils.ComposeItem(info.itemId);
        }
        else
        {
            CloseSelf();
        }        
    }
}
