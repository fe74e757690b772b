/*
 * Shows short text tips over the game in this window, reusing pooled TipItem components. setTip
 * shows the window on first use, takes a finished item from the pool or creates one from the
 * package, positions it and starts its transition. When the transition ends, the item marks itself
 * finished, hides and calls back so the window detaches it. The playOver flag, shared between both
 * classes, decides which items the pool may hand out again.
 */
using FairyGUI;
using System.Collections.Generic;
using Table;

public class CommonTip : UIWindow
{
    List < TipItem > itemList;
    #region 基类

    public void setTip(string tip,int index=0)
    {
        if (!isShowing)
        {
            Show();
            // The window does not take touches, so input still reaches the UI beneath the tips.
            touchable =false;
        }
        TipItem item = getItemFromPool();
        if (item != null)
        {
            // 游戏场景非创建根节点，可以脱离大节点单独处理
            contentPane.AddChild(item);
            // Centred horizontally, a quarter down the screen; a 1136x640 root gives (568, 160).
            item.SetXY(GRoot.inst.width / 2, GRoot.inst.height / 4);
            // index picks the background page on the item's type controller.
            item.playAction(tip,tipActionBack, index);
        }
    }

    private void tipActionBack(object item)
    {
        if (item != null)
        {
            contentPane.RemoveChild((item as GComponent));
        }
    }

    // 获得提示条池
    private TipItem getItemFromPool()
    {
        TipItem result = null;
        if (itemList == null)
        {
            itemList = new List<TipItem>();
        }

        int itemCount = itemList.Count;
        for (int i = 0; i < itemCount; i++)
        {
            // The first item whose transition has ended is reused; if none has, a new one is
            // created and kept, so the pool grows to the most tips ever playing at once.
            if (itemList[i].playOver)
            {
                result = itemList[i];
                break;
            }
        }

        if (result == null)
        {
            result = UIPackage.CreateObjectFromURL("ui://Common/CommonTipItem", typeof(TipItem)) as TipItem;
            itemList.Add(result);
        }
        return result;
    }

    #endregion 基类
}

class TipItem : GComponent
{

    Controller bgCtr;
    GTextField tipTxt;
    Transition transition;
    public bool playOver { get; set; }
    public override void ConstructFromXML(FairyGUI.Utils.XML xml)
    {
        base.ConstructFromXML(xml);
        tipTxt = GetChild("txt_title").asTextField;
        bgCtr = GetController("type");
        transition = GetTransition("t1");
        // A new item starts as free and stays so until playAction runs.
        playOver = true;
    }

    public void playAction(string tip, UICallBack callback = null,int index=0)
    {
        bgCtr.SetSelectedIndex(index);
        visible = true;
        // Cleared before the transition starts so the pool won't hand this item out while it is
        // still showing.
        playOver = false;
        tipTxt.text = tip;

        transition.Play(() => {
            playOver = true;
            visible = false;
            callback?.Invoke(this);
        });
    }
}
