/*
 * Weighted random picks over cached tables: Lottery returns one lottery id, and RandomGiftList
 * returns two item rewards from distinct gift rows. Each total weight is summed on first use and
 * kept in a static field for later calls. The draw is then matched against consecutive weight
 * bands.
 */
using System.Collections.Generic;
using UnityEngine;
using Table;
using LitJson;
using DG.Tweening;
using PelbeRio;

public partial class LotteryControl
{
    static int LotterySumWeight = -1;

    /// <summary>
    /// 根据权重抽取奖池
    /// </summary>
    /// <returns></returns>
    public static int Lottery()
    {
        List<TableLottery> list = Table.DataCache.GetTable<Table.TableLottery>();

        if (LotterySumWeight < 0)//初始化共享值，避免重复处理
        {
            int totalWeight = 0;
            foreach (TableLottery data in list)
            {
                totalWeight += data.weight;
            }
            LotterySumWeight = totalWeight;
        }

        // Example: weights 3, 5, 2 make bands [0,3), [3,8), [8,10), so a draw of 4 selects the
        // second row; if no band holds the draw, lotteryId stays 1.
        int random = Util.RandomInt(0, LotterySumWeight);//这里使用次数少 无所谓效率问题
        int low = 0;
        int lotteryId = 1;
        for (int i = 0; i < list.Count; i++)
        {
            if (random >= low && random < low + list[i].weight)
            {
                lotteryId = list[i].id;
                break;
            }
            low += list[i].weight;
        }
        return lotteryId;
    }
}

public partial class LotteryControl
{
    /// <summary>
    /// RandomGiftList fills this before it calls RandomGift, which reads it without checking.
    /// </summary>
    static int GiftSumWeight = -1;
    /// <summary>
    /// 随机刷新礼包 + 权重
    /// </summary>
    /// <returns></returns>
    static Table.TableGift RandomGift(int excludeId = -1)
    {
        List<TableGift> list = Table.DataCache.GetTable<Table.TableGift>();

        TableGift exclude = list.Find(t => t.id == excludeId);
        // The excluded row's height is removed from the range and skipped in the running total.
        // Example: heights 4, 6, 10 with row 2 excluded give a range of 14 and bands [0,4) and
        // [4,14). If no band matches, res is left on the last row.
        int random = Util.RandomInt(0, GiftSumWeight - (exclude == null ? 0 : exclude.height));
        TableGift res = null;
        int low = 0;
        for (int i = 0; i < list.Count; i++)
        {
            res = list[i];
            //相加小于后退出
            if (random >= low && random < low + res.height && res.id != excludeId)
            {
                break;
            }
            low += res.id == excludeId ? 0 : res.height;//排除的礼包不占权重
        }
        return res;
    }

    public static List<RewardInfo> RandomGiftList()
    {
        List<RewardInfo> list = new List<RewardInfo>();

        List<TableGift> gifts = Table.DataCache.GetTable<Table.TableGift>();

        if (GiftSumWeight < 0)//初始化共享值，避免重复处理
        {
            int totalWeight = 0;
            foreach (TableGift data in gifts)
            {
                totalWeight += data.height;
            }
            GiftSumWeight = totalWeight;
        }

        Table.TableGift gift = RandomGift();
        // Passing the first gift's id keeps the second pick from repeating that row.
        Table.TableGift gift2 = RandomGift(gift.id);

        list.Add(new RewardInfo() { type = RewardType.Item, value = gift.item, num = gift.num });
        list.Add(new RewardInfo() { type = RewardType.Item, value = gift2.item, num = gift2.num });

        return list;
    }
}
