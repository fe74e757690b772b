/*
 * Processes shop purchases and remembers which goods ids were bought. BuyGoods looks up the goods
 * row and checks currency and prior purchase. It then either unlocks an egg or grants gold scaled
 * to the highest upgrade level, and deducts the price through the user's property changes. Only
 * keepsake purchases are recorded in buyGoods, and that record is what blocks buying them again.
 */
using System;
using System.Collections.Generic;
using Table;
using UnityEngine;
using Newtonsoft.Json;

public class CompShop : IUserComp
{
    /// <summary>
    /// Ids of bought goods, serialized with the component.
    /// </summary>
    public List<int> buyGoods;

    public override void Parse(LocalUser self, string data)
    {
        CompShop comp = null;
        try
        {
            comp = JsonConvert.DeserializeObject<CompShop>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompShop error! -- {0} : {1}", data, e.Message));
        }

        if (comp == null)
        {
            SetDefaultData(self);
            return;
        }

        buyGoods = comp.buyGoods;
    }

    public override void SetDefaultData(LocalUser self)
    {
        if (buyGoods == null)
        {
            buyGoods = new List<int>();
        }

        // Cleared even when the list already exists, so falling back to defaults never keeps old
        // ids.
        buyGoods.Clear();
    }

    public override void ParseToClient(LocalUser self, ref UserExtraInfo extra)
    {
        extra.buyGoods = buyGoods;
    }

    public override UserExtraInfo GetClientInfo()
    {
        return new UserExtraInfo()
        {
            buyGoods = buyGoods,
        };
    }

    private bool AddBuyGoods(int id)
    {
        if (buyGoods.Contains(id))
        {
            return false;
        }

        buyGoods.Add(id);
        return true;
    }

    public bool BuyGoods(LocalUser self, int goodsId, NetMessageBase response)
    {
        var good = DataCache.GetTableData<TableShop>(t => t.id == goodsId);
        if (good == null)
        {
            response.SetActionError(2,$"商品id不存在：{goodsId}");
            return false;
        }

        //判断玩家是否拥有货币
        if (good.costtype == BasicType.GOLD)
        {
            // Gold is checked before the repeat check, so a player short of gold gets the gold
            // error even for an item already bought.
            if (self._info.Gold < good.price)
            {
                response.SetActionError(10001, "金币不足");
                return false;
            }
        }
        // Goods with any other cost type skip every branch, and the method returns true with
        // nothing changed.
        if (good.costtype == BasicType.GOLD || good.costtype == BasicType.DIAMOND)
        {
            if (buyGoods.Contains(good.id))
            {
                response.SetActionError(1,"已经购买，请勿重复购买");
                return false;
            }
            
            if (good.costtype == BasicType.DIAMOND && self._info.Diamond < good.price)
            {
                response.SetActionError(10004, "钻石不足");
                return false;
            }

            if (good.type == ShopType.KeepSake)
            {
                var comp = self._extra.GetComp<CompEgg>();
                // The egg unlock also serves as the ownership check, and its failure is reported
                // as already owning the egg.
                if (comp.UnlockEgg(self, good.get, DataChangeReason.GOLD, false))
                {
                    if(AddBuyGoods(good.id))
                        self.ChangedProperty<UserExtraInfo>(PropertyType.Shop, GetClientInfo());
                    // The price is deducted even when AddBuyGoods finds the id already recorded.
                    self.ChangedProperty<int>((PropertyType)good.costtype, -good.price,"购买道具");
                }
                else
                {
                    response.SetActionError(1,"已拥有该怪兽蛋");
                    return false;
                }
            }
            else if (good.type == ShopType.Gold)
            {
                //get turntable gold value
                Dictionary<int, int> monsterDic = self._extra.GetComp<CompUpgrade>().upgrades;
                int maxType = 0;
                int maxLv = 0;
                foreach (KeyValuePair<int, int> item in monsterDic)
                {
                    if (item.Value > maxLv)
                    {
                        maxType = item.Key;
                        maxLv = item.Value;
                    }
                }
                var gold = ShopControl.CalRewardGold(maxType, maxLv);
                
                // Gold goods are never added to buyGoods, so they can be bought again and again.
                self.ChangedProperty<int>(PropertyType.Gold, gold,"商店购买");
                self.ChangedProperty<int>((PropertyType)good.costtype, -good.price,"购买道具");
            }
        }
        return true;
    }
}
