/*
 * A shop entry label that shows one TableShop row: its price as the title and a type controller
 * page. A type 1 row also shows an egg icon and a bought state, and a type 2 row shows a gold
 * reward figure. SetItemId stores the id and refreshes, and Update can be called again after
 * purchases. Clicking the title button sends a buy request for the stored id.
 */
using PelbeRio;
using FairyGUI;
using FairyGUI.Utils;
using Game.User;
using Table;
using UnityEngine;

public class ShopItem : GLabel
{
    private Controller buyCtr;
    private Controller typeCtr;
    private GButton btnBuy;
    private GTextField txtGold;

    private GLoader itemIcon;

    private int itemId;
    

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        typeCtr = GetController("type");
        buyCtr = GetController("buyState");
        this.btnBuy = GetChild("title").asButton;
        this.txtGold = GetChild("txt_gold").asTextField;
        this.btnBuy.onClick.Add(this.OnClickBuy);
        this.itemIcon = GetChild("loader_egg").asLoader;
    }

    private void OnClickBuy()
    {
        NetUtils.BuyItem(itemId);
    }

    public void SetItemId(int id)
    {
        itemId = id;
        Update();
    }

    public void Update()
    {
        // Reset to the unbought page first, so an earlier bought state never carries over into a
        // refresh.
        buyCtr.SetSelectedIndex(0);
        var shopData = DataCache.GetTableData<TableShop>((t) => { return t.id == itemId; });
        
        // Type 1 selects page 0 and type 2 selects page 1.
        typeCtr.SetSelectedIndex(shopData.type-1);
        title = Util.NumberToString(shopData.price);
        if (shopData.type == 1)
        {
            var eggId = shopData.get;
            var  eggData = DataCache.GetTableData<TableEgg>((t) =>
            {
                return t.id == eggId;
            });
            if (eggData!=null)
            {
                itemIcon.url = GameCfg.EGG_ICON_PATH + eggData.pic;
            }
            
            // Shows as bought only when the goods dictionary has this id mapped to true.
            if (ClientData.I.buyGoodsDic.ContainsKey(itemId))
            {
                if (ClientData.I.buyGoodsDic[itemId] == true)
                {
                    buyCtr.SetSelectedIndex(1);
                }
            }
        }
        else if (shopData.type == 2)
        {
            var dict = ClientData.I.upgradeDic;
            int tempId = 0;
            int tempNum = 0;
            // Picks the upgrade entry with the largest value; ties keep the first one met, and an
            // empty or all-zero dictionary leaves id 0 and count 0. For example, {3:5, 7:9} gives
            // id 7 and count 9.
            foreach (var item in dict)
            {
                if (item.Value > tempNum)
                {
                    tempId = item.Key;
                    tempNum = item.Value;
                }
            }

            txtGold.text = Util.NumberToString(ShopControl.CalRewardGold(tempId, tempNum));
        }
    }
}
