/*
 * Shows one reward as an icon and an "x count" title. Gold uses the fixed gold icon and a
 * formatted number; items take their icon from the item table row; diamond rewards leave icon and
 * title unchanged.
 */
using PelbeRio;
using Games.Data;
using FairyGUI;
using FairyGUI.Utils;
using Table;
using UnityEngine;

/// <summary>
/// 帮助界面的礼包物品
/// </summary>
public class GiftItem:GLabel
{
	public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
	}

    public void SetGift(RewardInfo gift)
    {
        var pType = gift.type;
        switch (pType)
        {
            case RewardType.Gold:
                this.icon = GameCfg.GOLD_ICON_PATH;
                // Gold counts go through Util.NumberToString, while item counts below are shown as
                // raw numbers.
                this.title = "x" + Util.NumberToString(gift.num);
                break;
            case RewardType.Item:
                var item = DataCache.GetTableData<TableItem>((t) => {
                    return t.id == gift.value;
                });
                this.icon = GameCfg.ITEM_ICON_PATH + item.pic;
                this.title = "x" + gift.num;
                break;
            case RewardType.Diamond:
                break;
        }
    }
}
