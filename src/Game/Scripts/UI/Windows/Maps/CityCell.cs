/*
 * One city button on the map. SetCityInfo stores the table row, its 1-based position and a click
 * callback. UpdateMode then sets the label, icon and state page, draws the line toward the next
 * city, and for the current city starts the monster and fire animations. The static hasSelect flag
 * lets only the first current-city cell auto-select itself and fire the callback, and CityUI
 * resets it when the window closes.
 */
using PelbeRio;
using DG.Tweening;
using FairyGUI;
using FairyGUI.Utils;
using FGUI.UI.Maps;
using Game.User;
using Spine.Unity;
using Table;
using UnityEngine;

public class CityCell : GButton {

    private Controller state;
    private Controller lineDown;
    private Controller lineLeft;
    private Controller lineRight;
    private Controller button;
    private UICallBack callBack;
    private TableMap cfg;
    private MonsterSpine monsterSpine;
    private CommonSpine fireSpine;
    private int cityIndex;
    /// <summary>
    /// This flag is shared by all cells and reset by CityUI.OnHideEnd.
    /// </summary>
    public static bool hasSelect = false;
    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        state = GetController("state");
        button = GetController("button");
        lineDown = GetController("line_down");
        lineLeft = GetController("line_left");
        lineRight = GetController("line_right");
        monsterSpine = GetChild("monsterSpine") as MonsterSpine;
        fireSpine = GetChild("commonSpine") as CommonSpine;
        onClick.Add(OnTouchDown);
    }

    public void SetCityInfo(TableMap cfg, int index,UICallBack callBack)
    {
        this.callBack = callBack;
        this.cfg = cfg;
        // The 1-based value is both the visible label and the input to the line layout.
        cityIndex = index+1;
        UpdateMode();
    }

    public void OnTouchDown()
    {
        callBack?.Invoke(cfg);
    }

    public void OnHide()
    {
        monsterSpine.Hide();
        fireSpine.Hide();
    }

    //城的火焰
    private void PlayAniFire()
    {
        // The integer 100 selects the float-scale overload, with stencil turned on.
        fireSpine.ShowSpine(City.RES_SPINE_CITY_FIRE, 100, null, true);
        fireSpine.Play();
    }
    //停止线条播放
    private void HideLine()
    {
        lineLeft.SetSelectedIndex(0);
        lineRight.SetSelectedIndex(0);
        lineDown.SetSelectedIndex(0);
    }

    // 外框ui负责线条显示
    private void setCtrEnable(Controller ctr, bool enable) {
        if (enable) {
            // Page 1 is used when the next city has a record and page 2 when it has none;
            // HideLine's page 0 hides the line.
            ctr.SetSelectedIndex(1);
        }
        else
        {
            ctr.SetSelectedIndex(2);
        }
    }

    public void UpdateMode()
    {
        HideLine();
        CityInfo info = BSingleton<ClientData>.I.GetCityInfo(cfg.id);
        title = cityIndex.ToString();
        icon = GameCfg.CITY_ICON_PATH + cfg.icon;
        // The next city is id + 1. A line is drawn only if that table row exists, and its page
        // depends on whether the player has a record for that city.
        CityInfo nextLvInfo = BSingleton<ClientData>.I.GetCityInfo(cfg.id + 1);
        TableMap nextLv = DataCache.GetTableData<TableMap>((TableMap t) => { return t.id == (cfg.id+1); });
        if (nextLv != null) {
            // Cities run three per row in a snake: every third one (3, 6, ...) ends a row and
            // links down, otherwise even rows link right and odd rows link left. cityIndex 2 is on
            // row 0 and links right; cityIndex 4 is on row (4 - 1) / 3 = 1 and links left.
            int index = cityIndex % 3 ;
            if (index==0)
            {
                setCtrEnable(lineDown, nextLvInfo != null);
            }
            else
            {
                int row = Mathf.Abs(cityIndex-index) / 3;
                if (row % 2 == 0)
                {
                    setCtrEnable(lineRight, nextLvInfo != null);
                }
                else
                {
                    setCtrEnable(lineLeft, nextLvInfo != null);
                }
            }
        }
        if (cfg.id == BSingleton<ClientData>.I.CurCityId)
        {
            // Auto-selects and reports this city once per window show.
            if (!hasSelect) {
                selected = true;
                OnTouchDown();
                hasSelect = true;
            }
           
            state.SetSelectedIndex(2);
            TableMonster monsterCfg = DataCache.GetTableData<TableMonster>((TableMonster t) => { return t.id == BSingleton<ClientData>.I.CurMonsterId; });
            if (monsterCfg != null) {
                monsterSpine.ShowSpine(monsterCfg.spine, monsterCfg.dir, 0.8f, true);
            }
            //播放动画
            if (monsterCfg != null)
            {
                PlayAniFire();
            }
        }
        else
        {
            fireSpine.Hide();
            monsterSpine.Hide();
            if (info != null)
            {
                // Page 1 is used when the record succeeded, 3 when a record exists without
                // success, and 0 when there is no record.
                if (info.success)
                {
                    state.SetSelectedIndex(1);
                }
                else
                {
                    state.SetSelectedIndex(3);
                }
            }
            else
            {
                state.SetSelectedIndex(0);
            }
        }
    }
}
