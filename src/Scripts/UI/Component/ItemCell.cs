/*
 * A FairyGUI button that shows one item's icon plus either an owned/needed count or a
 * feeding-requirement look, and opens an info, source or synthesis window on click. SetFeedInfo
 * and SetItemCost both assign ItemId first, whose setter loads the item's table row and icon and
 * always turns touch off. Touch is turned back on only afterwards, by SetFeedInfo or the Cost
 * setter. OnClickItem then reads _state and the num controller to pick the window, passing the
 * item, monster and feed slot along.
 */
using PelbeRio;
using PelbeRio.Extend;
using Game.Config;
using Game.User;
using Table;
using FairyGUI;
using FairyGUI.Utils;

/// <summary>
/// 道具按钮
/// </summary>
public class ItemCell : GButton
{
    /// <summary>
    /// Values double as stateCtr page indices, since SetFeedInfo casts _state to int to select the
    /// page.
    /// </summary>
    enum StateType
    {
        Normal = 0, // 普通
        CanCompose = 1, // 可合成
        CanFeed = 2, // 满足条件可喂养
        Gray = 3, // 灰色不可点击
    }
    //[[按钮操作状态机
    Controller stateCtr;
    //]]
    //[[按钮数量状态机
    Controller numCtr;
    //]]
    //[[按钮颜色状态机
    Controller colorCtr;
    //]]
    GTextField ownTxt;
    GTextField needTxt;
    /// <summary>
    /// Table row for _itemId, reloaded only when ItemId changes value; SetFeedInfo stops early when
    /// it is null.
    /// </summary>
    TableItem itemCfg;
    int _itemId = -1; // 物品 id
    int monsterId = -1;
    int feedIndex = -1;
    StateType _state = StateType.Normal;
    /// <summary>
    /// Gates OnClickItem; the ItemId setter clears it, so it has to be set after ItemId.
    /// </summary>
    bool TouchEnable
    {
        get;
        set;
    }
    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        stateCtr = GetController("state");
        numCtr = GetController("num");
        colorCtr = GetController("color");
        ownTxt = GetChild("txt_own").asTextField;
        needTxt = GetChild("txt_need").asTextField;
        this._state = StateType.Normal;
        this.onClick.Add(OnClickItem);
    }
    //重置道具按钮
    public void Reset()
    {
        this._state = StateType.Normal;
        this.TouchEnable = false;
        // Writing the field directly skips the table lookup, and because the next ItemId
        // assignment then differs from -1 it always reloads itemCfg and the icon.
        this._itemId = -1;
        this.monsterId = -1;
        this.feedIndex = -1;
        this.icon = "";
        this.numCtr.SetSelectedIndex(0);
        this.colorCtr.SetSelectedIndex(0);
        // （重置状态操作最后执行）
        this.stateCtr.SetSelectedIndex(0);
    }
    // 点击显示道具来源
    void ShowItemFrom()
    {
        // The source window wins when the item has any source entry; otherwise the synthesis
        // window opens if a recipe exists, and with neither the click does nothing.
        if(ItemControl.GetItemFrom(ItemId).Count > 0)
        {
            UIUtil.ShowUI(UIId.FoodSource, ItemId);
        }
        else if(ItemControl.GetComposeCost(ItemId).Count > 0)
        {
            UIUtil.ShowUI(UIId.PropSynthesis, new FeedInfo { itemId = ItemId, monster = monsterId, feedIndex = feedIndex });
        }
    }
    //* 点击道具按钮
    public void OnClickItem()
    {
        if(!TouchEnable)return;
        switch(_state)
        {
            case StateType.Normal:
                // 实体道具
                if(this.numCtr.selectedIndex == 0)
                {
                    UIUtil.ShowUI(UIId.FoodInfo, new FeedInfo { itemId = ItemId, monster = monsterId, feedIndex = feedIndex});
                }
                else
                {
                    ShowItemFrom();
                }
                break;
            case StateType.CanCompose:
                UIUtil.ShowUI(UIId.PropSynthesis, new FeedInfo { itemId = ItemId, monster = monsterId, feedIndex = feedIndex });
                break;
            case StateType.CanFeed:
                UIUtil.ShowUI(UIId.FoodInfo, new FeedInfo { itemId = ItemId, monster = monsterId, feedIndex = feedIndex});
                break;
            case StateType.Gray:
                ShowItemFrom();
                break;
        }
    }
    //[[喂养条件表现
    public void SetFeedInfo(int monsterId, int feedIndex)
    {
        Reset();
        var itemIdList = ClientData.I.GetMonsterUpgradeCost(monsterId);
        // An index past the cost list leaves the cell reset and untouchable.
        if(feedIndex >= itemIdList.Length)return;
        ItemId = itemIdList[feedIndex];
        if(itemCfg==null)return;
        this.monsterId = monsterId;
        this.feedIndex = feedIndex;
        TouchEnable = true;
        // 已喂养条件
        if(ClientData.I.CheckMonsterFeeded(monsterId, feedIndex))
        {
            stateCtr.SetSelectedIndex(0);
            return;
        }
        // 已满足条件
        if(ClientData.I.CheckOwnItem(ItemId))
        {
            _state = StateType.CanFeed;
        }
        else if(itemCfg.frommap.Length != 0)
        {
            // 灰色不可点
            _state = StateType.Gray;
        }
        else
        {
            _state = StateType.CanCompose;
            foreach(var info in ItemControl.GetComposeCost(ItemId))
            {
                // Example: the recipe needs 2 of A and 1 of B, the player has 2 A and 0 B, so the
                // check fails on B and the cell turns Gray.
                if(!ClientData.I.CheckOwnItem(info.id, info.num))
                {
                    _state = StateType.Gray;
                    break;
                }
            }
        }
        stateCtr.SetSelectedIndex((int)_state);
    }
    //]]
    public void SetItemCost(int propId, int propnum)
    {
        // ItemId goes first because its setter clears TouchEnable; Cost then re-enables touch and
        // reads _itemId to look up the owned count.
        ItemId = propId;
        Cost = propnum;
    }
    public int ItemId // 物品 id
    {
        get
        {
            return _itemId;
        }
        set
        {
            if(_itemId != value)
            {
                _itemId = value;
                itemCfg = DataCache.GetTableData<TableItem>((t) => { return t.id == _itemId; });
                if(itemCfg != null)
                {
                    this.icon = GameCfg.ITEM_ICON_PATH + itemCfg.pic;
                }
            }
            this.TouchEnable = false;
        }
    }
    public int Cost // 物品消耗数量 显示"拥有/消耗"
    {
        set
        {
            TouchEnable = true;
            numCtr.SetSelectedIndex(1);
            // A missing inventory entry counts as 0 owned.
            var item = ClientData.I.GetItemInfo(_itemId);
            int own = 0;
            if(item != null)
            {
                own = item.num;
            }
            ownTxt.text = own.ToString();
            needTxt.text = value.ToString();
            // Example: own 3 and need 5 selects color page 1; own 5 and need 5 selects page 0.
            if(own < value)
            {
                colorCtr.SetSelectedIndex(1);
            }
            else
            {
                colorCtr.SetSelectedIndex(0);
            }
        }
    }
}
