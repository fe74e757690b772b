/*
 * Stores the user's items as id/count entries, restored from JSON or reset to empty. It provides
 * add, remove and count checks, which the GM command and composing build on. Entries are created
 * on first add and removed once their count drops to zero, so an item that is present always has a
 * positive count.
 */
using Table;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using GameLogic;
public class CompBag : IUserComp
{
    public List<ItemInfo> items;

    /// <summary>
    /// If deserialising fails or yields null, the bag falls back to defaults; otherwise the parsed
    /// list is taken as it is.
    /// </summary>
    public override void Parse(LocalUser self, string data) {
        CompBag bag = null;
        try {
            bag = JsonConvert.DeserializeObject<CompBag>(data);
        } catch (Exception e) {
            UnityEngine.Debug.Log(string.Format("parse CompBag error! -- {0} : {1}", data, e.Message));
        }
        
        if (bag == null) {
            SetDefaultData(self);
        } else {
            this.items = bag.items;
        }
    }

    /// <summary>
    /// An existing list is cleared rather than replaced, so anything already holding it sees it
    /// empty.
    /// </summary>
    public override void SetDefaultData(LocalUser self) {
        if (this.items == null) {
            this.items = new List<ItemInfo>();
        } else {
            this.items.Clear();
        }
    }

    public override void FreshOnLogin(LocalUser self) {

    }

    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra) {
        extra.bagItems = this.items;
    }

    /// <summary>
    /// Linear search that returns the first entry with this id, or null.
    /// </summary>
    public ItemInfo GetItem(int id) {
        foreach (ItemInfo item in items) {
            if (item.id == id) {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// openall item   
    /// for gm
    /// </summary>
    public void OpenAllItem() {
        IEnumerable<TableItem> itemAll = DataCache.GetTable<TableItem>();
        foreach (TableItem item in itemAll) {
            this.AddItem(item.id, 1);
        }
    }

    /// <summary>
    /// 增加道具，不考虑包裹上线，可超出包裹上线
    /// </summary>
    public int AddItem(int id, int num = 1) {
        if (num <= 0) {
            return 0;
        }

        TableItem tableItem = DataCache.GetTableData<TableItem>(i => i.id == id);
        if (tableItem == null) {
            return 0;
        }

        int count = 0;
        ItemInfo item = GetItem(id);
        if (item == null) {
            item = new ItemInfo();
            item.id = id;
            item.num = 0;
            items.Add(item);
        }

        if (item != null) {
            count = num;
            item.num += num;
        }

        return count;
    }

    public bool SubItem(int id, int num = 1) {
        ItemInfo item = GetItem(id);
        // Fails without changing anything if the item is missing or short. Holding 3 and removing
        // 3 succeeds and deletes the entry.
        if (item == null || item.num < num) {
            return false;
        }

        item.num -= num;
        if (item.num <= 0) {
            items.Remove(item);
        }

        return true;
    }

    public bool HaveItem(int id, int count = 1) {
        ItemInfo item = GetItem(id);
        return item != null && item.num >= count;
    }

    /// <summary>
    /// Each id only needs a count of at least one.
    /// </summary>
    public bool HaveItems(int[] ids) {
        for (int i = 0; i < ids.Length; ++i) {
            if (!HaveItem(ids[i])) {
                return false;
            }
        }

        return true;
    }

    public override UserExtraInfo GetClientInfo() {
        UserExtraInfo info = new UserExtraInfo();
        info.bagItems = this.items;

        return info;
    }

    public bool ComposeItem(LocalUser self, int itemId, NetMessageBase response) {
        TableItem table = DataCache.GetTableData<TableItem>(t => t.id == itemId);
        if (table == null) {
            response.SetActionError(ActionErrorCode.Common_TableInvalid, "道具不存在");
            return false;
        }

        List<ItemInfo> listAll = ItemControl.GetComposeCost(itemId);
        // Every cost is checked before anything changes, so a shortfall leaves the bag untouched.
        for (int i = 0; i < listAll.Count; ++i) {
            if (!this.HaveItem(listAll[i].id, listAll[i].num)) {
                response.SetActionError(ActionErrorCode.LimitTool, "道具不足");
                return false;
            }
        }

        // The new item is added before the ingredients are removed, then the full bag is reported
        // to the client.
        this.AddItem(itemId, 1);

        foreach (ItemInfo item in listAll) {
            this.SubItem(item.id, item.num);
        }

        self.ChangedProperty(PropertyType.Tool, this.GetClientInfo());
        self._extra.PushUserMessage(PropertyType.Tool, DataChangeReason.COMPOSE, itemId, 0, 0, 0);

        return true;
    }
}
