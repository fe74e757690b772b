/*
 * Looks up an item row by id and turns either its material columns into a compose cost list or its
 * source map ids into a list; an unknown id yields an empty list.
 */
using System.Collections.Generic;
using Table;
using UnityEngine;

public class ItemControl
{
    /// <summary>
    /// Each materialN is an id and count pair, so {5, 3} becomes id 5 with num 3; empty arrays are
    /// skipped and the order 1 to 4 is kept.
    /// </summary>
    public static List<ItemInfo> GetComposeCost(int id)
    {
        List<ItemInfo> ret = new List<ItemInfo>();
        var tb = DataCache.GetTableData<TableItem>(t => t.id == id);
        if (tb != null)
        {
            int[] material1 = tb.material1;
            int[] material2 = tb.material2;
            int[] material3 = tb.material3;
            int[] material4 = tb.material4;
            
            // Only Length is checked, so each array must be non-null and hold two values when it
            // is not empty.
            if (material1.Length != 0)
            {
                ret.Add(new ItemInfo(){id = material1[0], num = material1[1]});
            }
            if (material2.Length != 0)
            {
                ret.Add(new ItemInfo(){id = material2[0], num = material2[1]});
            }
            if (material3.Length != 0)
            {
                ret.Add(new ItemInfo(){id = material3[0], num = material3[1]});
            }
            if (material4.Length != 0)
            {
                ret.Add(new ItemInfo(){id = material4[0], num = material4[1]});
            }
        }

        return ret;
    }

    public static List<int> GetItemFrom(int id)
    {
        var ret = new List<int>();
        var tb = DataCache.GetTableData<TableItem>(t => t.id == id);
        if (tb != null)
        {
            int[] frommap = tb.frommap;
            if (frommap != null && frommap.Length > 0)
            {
                foreach (var i in frommap)
                {
                    // Entries of zero or below are dropped, so {3, 0, 7} gives [3, 7].
                    if (i > 0)
                    {
                        ret.Add(i);
                    }
                }
            }
        }

        return ret;
    }
}
