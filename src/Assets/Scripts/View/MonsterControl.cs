/*
 * Looks up a monster's table row and returns the food cost list for its level: level 1 and below
 * use food1, levels 2 to 4 use food2 to food4, and level 5 or higher uses food5; an unknown
 * monster id returns null.
 */
using UnityEngine;
using Table;
using LitJson;
using DG.Tweening;

public class MonsterControl
{
    public static int[] GetUpgradeCost(int monsterId, int level)
    {
        int[] result = null;
        TableMonster tableMonster = Table.DataCache.GetTableData<Table.TableMonster>(t => t.id == monsterId);
        if (tableMonster == null)
            return null;

        if (level <= 1)
        {
            result = tableMonster.food1;
        }
        else if (level == 2)
        {
            result = tableMonster.food2;
        }
        else if (level == 3)
        {
            result = tableMonster.food3;
        }
        else if (level == 4)
        {
            result = tableMonster.food4;
        }
        else if (level >= 5)
        {
            result = tableMonster.food5;
        }

        return result;
    }
}
