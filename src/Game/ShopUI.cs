/*
 * A shop window with three ShopItem children, item_1 to item_3, bound to shop ids 1 to 3 at init.
 * Each time it is shown it registers for buy responses and refreshes all three items. A successful
 * buy refreshes them again. Buying type 2 goods also flies coins from the third item to the main
 * UI's coin position.
 */
using PelbeRio;
using FairyGUI;

public class ShopUI : UIWindow
{
    private readonly ShopItem[] items = new ShopItem[3];

    protected override void OnInit()
    {
        base.OnInit();
        for (int i = 0; i < 3; i++)
        {
            ShopItem item = GetChildByName("item_" + (i + 1)) as ShopItem;
            // SetItemId also refreshes, so each item is filled in once here, before any show.
            item.SetItemId(i + 1);
            items[i] = item;
        }
    }

    protected override void OnShown()
    {
        AddCustomEvent(GameEvent.NetBuyGoodsRep, OnBuyRep);
        UpdateUI();
    }

    private void UpdateUI()
    {
        foreach (var item in items)
        {
            item.Update();
        }
    }

    private void OnBuyRep(object data)
    {
        var msg = Util.NetObjToClient<S2CBuyResponse>(data);
        if (msg != null)
        {
            if (msg.result == 0)
            {
                var shopData = Table.DataCache.GetTableData<Table.TableShop>((t) => { return t.id == msg.goodsId; });
                if (shopData!=null)
                {
                    if (shopData.type ==2)
                    {
                        EffectManager.I.Fly(items[2].LocalToGRoot(),MainUI.COIN_POS);
                    }                    
                }
                UpdateUI();
            }   
        }
    }
}
