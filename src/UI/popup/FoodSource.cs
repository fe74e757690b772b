/*
 * Lists the cities that supply an item. UpdateFoodSource fetches the source ids from ItemControl,
 * orders them, and puts a -1 entry first when the player's gift list holds this item. It then
 * fills a virtual list whose rows are drawn by RenderItem. Cities reached so far come first, from
 * the farthest down, followed by the rest in ascending order. A successful city change closes pop
 * and normal windows and replays the main show action.
 */
using System.Collections.Generic;
using FairyGUI;
using Game.User;
using Table;
using PelbeRio;

public class FoodSource : UIWindow
{
    private GButton item;
    private GTextField foodId;
    private List<int> list;
    private GList listGetCity;
    /// <summary>
    /// Farthest city id captured in OnShown; UnlockAfterSort compares against it, so it must be set
    /// before UpdateFoodSource runs.
    /// </summary>
    private int farCity;


    protected override void OnInit()
    {
        base.OnInit();
        foodId = GetTextField("txt_foodID");
        item = GetButton("n2");
        listGetCity = GetList("list_city");
        AddButtonEvent("btn_close", CloseSelf);
        AddButtonEvent("btn_ok", CloseSelf);
    }

    /// <summary>
    /// Each row is scaled to 0.8, given width 200 and bound to the id at the same index in list.
    /// </summary>
    private void RenderItem(int index, GObject item)
    {
        (item as CityGet).SetScale(0.8f, 0.8f);
        (item as CityGet).width = 200;
        (item as CityGet).SetCityInfo(list[index]);
    }

    public void UpdateFoodSource(int itemId)
    {
        bool hasGift = false;
        list = ItemControl.GetItemFrom(itemId);
        Sort();
        var giftList = ClientData.I.giftList;
        for (int i = 0; i < giftList.Count; i++)
        {
            if (giftList[i].type == RewardType.Item && giftList[i].value == itemId)
                hasGift = true;
        }
        if (hasGift)
        {
            // The -1 is inserted after sorting, so it stays at index 0.
            list.Insert(0, -1);
        }

        var itemCfg = DataCache.GetTableData<TableItem>(t => t.id == itemId);

        foodId.text = itemCfg.name.ToString();
        item.icon = GameCfg.ITEM_ICON_PATH + itemCfg.pic;
        // The list is virtual, so rows are built as they scroll into view, and setting numItems
        // drives RenderItem.
        listGetCity.SetVirtual();
        listGetCity.itemRenderer = RenderItem;
        listGetCity.numItems = list.Count;
        listGetCity.ScrollToView(0);
    }

    protected override void OnShown()
    {
        farCity = ClientData.I.FarthestCityId;
        int itemId = int.Parse(_initParam.ToString());
        UpdateFoodSource(itemId);
        AddCustomEvent(GameEvent.NetChangeCityRep, OnChangeCity);
        // A reward reply closes this popup.
        AddCustomEvent(GameEvent.NetRewardRep, CloseSelf);

    }

    /// <summary>
    /// Bubble sort into ascending order; a pass with no swap ends it early.
    /// </summary>
    private void Sort()
    {

        for (int i = 0; i < list.Count; i++)
        {
            bool flag = true;
            for (int j = 0; j < list.Count - 1 - i; j++)
            {
                if (list[j] > list[j + 1])
                {
                    int temp = list[j];
                    list[j] = list[j + 1];
                    list[j + 1] = temp;
                    flag = false;
                }
            }
            //当前冒泡好了吗
            if (flag)
            {
                break;
            }
        }

        UnlockAfterSort();
    }

    /// <summary>
    /// After the ascending sort, the ids not above farCity form a prefix; count measures it and the
    /// prefix is reordered descending. E.g. farCity 3001 and [2001, 2003, 3001, 4001] give count 3
    /// and [3001, 2003, 2001, 4001].
    /// </summary>
    private void UnlockAfterSort()
    {
        int count = 0;
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i] <= farCity)
                count++;
        }

        for (var i = 0; i < count; i++)
        {
            for (var j = 0; j < count - 1; j++)
            {
                if (list[j] < list[j + 1])
                {
                    int temp = list[j];
                    list[j] = list[j + 1];
                    list[j + 1] = temp;
                }
            }
        }
    }

    private void OnChangeCity(object data)
    {
        S2CChangeCityResponse response = Util.NetObjToClient<S2CChangeCityResponse>(data);
        if (response != null && response.result == 0)
        {
            BSingleton<UIManager>.I.HideAllUIByType(UIType.Pop, false);
            BSingleton<UIManager>.I.HideAllUIByType(UIType.Normal, true);
            UIUtil.PlayMainShowAction();
        }
    }
}
