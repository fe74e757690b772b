/*
 * Turns an upgrade row's cost into a gold reward of cost times GOLD_TIMES, treating a level of 0
 * or below as 1 and returning 1000 when no row matches.
 */
using UnityEngine;
using Table;
using LitJson;
using DG.Tweening;

public class ShopControl
{
    static readonly int GOLD_TIMES = 5;

    /// <summary>
    /// 根据升级等级 计算礼包金币奖励
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int CalRewardGold(int type, int level)
    {
        if (level <= 0)
        {
            level = 1;
        }
        TableUpgrade tableUpgrade = Table.DataCache.GetTableData<TableUpgrade>(t => t.type == type && t.level == level);
        if (tableUpgrade != null)
        {
            // Example: a cost of 200 gives 1000.
            return ((int)tableUpgrade.cost * GOLD_TIMES);
        }
        return 1000;
    }
}
