/*
 * Computes base offline gold for a city as the map's offline value raised by the percent bonus of
 * the offline upgrade at the given level, rounded up.
 */
using System;
using UnityEngine;
using Table;
using LitJson;
using DG.Tweening;

public class OfflineControl
{
    /// <summary>
    /// 计算离线基础金币
    /// </summary>
    /// <param name="cityId"></param>
    /// <param name="offlineLevel"></param>
    public static int GetOfflineBaseGold(int cityId, int offlineLevel)
    {
        TableUpgrade tableUpgrade = Table.DataCache.GetTableData<TableUpgrade>(t => t.type == (int)UpgradeType.Offline && t.level == offlineLevel);
        TableMap tableMap = Table.DataCache.GetTableData<TableMap>(t => t.id == cityId);

        int multiple = 0;
        if (tableUpgrade != null)
        {
            multiple += tableUpgrade.value;
        }
        int levelBaseGold = 0;
        if (tableMap != null)
        {
            levelBaseGold = tableMap.offline;
        }
        // A missing row counts as 0. Example: base 7 with bonus 50 gives 7*150/100 = 10.5, rounded
        // up to 11.
        double offlineGold = (Math.Ceiling((double)levelBaseGold * (100 + multiple) / 100));
        return (int)offlineGold;
    }
}
