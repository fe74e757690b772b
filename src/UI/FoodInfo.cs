/*
 * Displays a food item passed in a FeedInfo and lets the player feed it to a monster; btn_feed
 * sends the monster and feed index and closes the window.
 */
using PelbeRio;
using Table;
using FairyGUI;
using Game.User;


public class FoodInfo : UIWindow
{
   private GButton item;
   private GTextField txtFood;
   private GTextField txtFoodId;
   private FeedInfo info;
   private Controller typeCtr;


    protected override void OnInit()
    {
        base.OnInit();
        txtFood = GetTextField("txt_food");
        txtFoodId = GetTextField("txt_foodId");
        item = GetButton("food");
        typeCtr = getController("c1");
        AddButtonEvent("btn_feed", OnClickFeed);
    }

    protected override void OnShown()
    {
        info = _initParam as FeedInfo;
        var itemCfg = DataCache.GetTableData<TableItem>(t => t.id == info.itemId);
        item.icon = GameCfg.ITEM_ICON_PATH + itemCfg.pic;
        txtFoodId.text = itemCfg.name.ToString();
        txtFood.text = "";
        // Page 0 is used only when a positive monster and a non-negative feed index are given and
        // ClientData reports that slot as already fed; every other case uses page 1.
        if (info.monster > 0 && info.feedIndex >= 0)
        {
            if (ClientData.I.CheckMonsterFeeded(info.monster, info.feedIndex))
            {
                typeCtr.SetSelectedIndex(0);
            }
            else
            {
                typeCtr.SetSelectedIndex(1);
            }
        }
        else
            typeCtr.SetSelectedIndex(1);
        

    }

   

    private void OnClickFeed()
    {
        NetUtils.FeedMonster(info.monster,info.feedIndex);
        this.CloseSelf();
    }
}
