/*
 * Runs a monster upgrade window. OnShown reads an optional monster id, subscribes to monster,
 * tool, list-touch and network reply events, and refreshes the bottom list. Every refresh or cell
 * touch ends in OnTouchListCell, which finds the table row, fills the stars, material cells and
 * upgrade controller through UpdateItem, and shows either the owned monster's Spine or an unowned
 * monster's icon. Feed and upgrade replies with result 0 play a heart Spine clip on page 1 of the
 * spine controller and go back to page 0 when the clip ends.
 */
using System.Collections.Generic;
using PelbeRio;
using FairyGUI;
using Table;
using Game.User;

public class UpgradeUI : UIWindow
{
    private GTextField txtName;
    private MonsterSpine monsterSpine;
    private StarNode starNode;
    private GLoader monsterIcon;
    private Controller state;
    private SkillTip skillTip;
    private Controller commonSpineCtr;
    private List<ItemCell> itemcells = new List<ItemCell>();
    private List<TableMonster> monsterData;

    /// <summary>
    /// -1 means no selection. UpdateMonsterList treats any value of zero or less the same way and
    /// falls back to the current monster.
    /// </summary>
    public int selectMonsterId = -1;
    private BottomList bottomList;

    protected override void OnInit()
    {
        base.OnInit();
        state = getController("upgrade");
        this.txtName = GetTextField("txt_name");
        this.monsterIcon = GetLoader("icon");
        this.monsterSpine = this.GetChildByName("monsterSpine") as MonsterSpine;
        this.skillTip = this.GetChildByName("skillTip") as SkillTip;
        this.starNode = this.GetChildByName("starNode") as StarNode;
        this.commonSpineCtr = getController("spine");
        // The loop runs for i = 1 to 4, so it collects material1 through material4. UpdateItem
        // later passes each cell its list index, 0 to 3, through SetFeedInfo.
        for (int i = 1; i < 5; i++)
        {
            this.itemcells.Add(this.GetChildByName("material" + i) as ItemCell);
        }
        this.bottomList = this.GetChildByName("bottomList") as BottomList;
        AddButtonEvent("upgrade", OnTouchUpgrade);
        AddButtonEvent("btnShield", OnTouchMonster);
    }

    private void OnTouchMonster()
    {
        if (monsterSpine != null)
        {
            monsterSpine.OnTouchMonster();
        }
    }

    public void OnTouchUpgrade()
    {
        NetUtils.UpgradeMonster(selectMonsterId);
    }

    protected override void OnShown()
    {
        if (_initParam != null)
        {
            // The parameter is turned into text and parsed, so it must be an integer or its string
            // form, or int.Parse throws.
            selectMonsterId = int.Parse(_initParam.ToString());
        }
        monsterData = DataCache.GetTable<TableMonster>();
        this.AddCustomEvent(GameEvent.UIUpdateMonster, UpdateMonsterList);
        this.AddCustomEvent(GameEvent.UIUpdateTool, UpdateMonsterList);
        this.AddCustomEvent(GameEvent.UIOnTouchMonsterCell, OnTouchListCell);
        this.AddCustomEvent(GameEvent.NetFeedMonsterRep, OnFeedBack);
        this.AddCustomEvent(GameEvent.NetUpgradeMonsterRep, OnUpgradeBack);
        UpdateMonsterList();
    }

    private void OnFeedBack(object data)
    {
        var rep = Util.NetObjToClient<S2CFeedMonsterResponse>(data);
        // A null reply or a non-zero result leaves the window unchanged.
        if (rep != null && rep.result == 0)
        {
            commonSpineCtr.SetSelectedIndex(1);
            this.ShowSpine(City.RES_SPINE_HEART, false, false, () =>
            {
                PelbeRio.BLog.Log("播放结束！！");
                commonSpineCtr.SetSelectedIndex(0);
                HideSpine();
            });
            this.PlaySpine("animation1");
        }
    }

    private void OnUpgradeBack(object data)
    {
        var rep = Util.NetObjToClient<S2CUpgradeMonsterResponse>(data);
        if (rep != null && rep.result == 0)
        {
            commonSpineCtr.SetSelectedIndex(1);
            this.ShowSpine(City.RES_SPINE_HEART, false, false, () =>
            {
                PelbeRio.BLog.Log("播放结束！！");
                commonSpineCtr.SetSelectedIndex(0);
                HideSpine();
            });
            PlaySpine("animation2");
        }
    }

    private void UpdateItem(TableMonster cfg)
    {
        // With no table row, the material cells are cleared and the controller goes to page 1, the
        // same page shown when materials are short.
        if (cfg == null)
        {
            foreach (var item in itemcells)
            {
                item.Reset();
            }
            state.SetSelectedIndex(1);
            return;
        }
        skillTip.SetMonsterId(cfg.id);
        var monsterInfo = ClientData.I.GetMonsterInfo(cfg.id);
        // A monster the player doesn't own counts as level 1 for the stars and the cost lookup.
        int curLevel = 1;
        if (monsterInfo != null)
        {
            curLevel = monsterInfo.level;
        }
        starNode.Star = curLevel;
        for (int i = 0; i < itemcells.Count; i++)
        {
            itemcells[i].SetFeedInfo(cfg.id, i);
        }
        int[] upgradecost = MonsterControl.GetUpgradeCost(cfg.id, curLevel);
        // Upgrade is ready once the fed list is at least as long as the cost array. With a
        // three-entry cost and two fed, page 1 is shown. With three fed, page 0 is shown below the
        // max level and page 3 at it.
        if (monsterInfo != null && monsterInfo.feeded.Count >= upgradecost.Length)
        {
            if(curLevel < GameCfg.MONSTER_MAX_LEVEL)
            {
                state.SetSelectedIndex(0);
            }
            else
            {
                state.SetSelectedIndex(3);
            }
        }
        else
        {
            state.SetSelectedIndex(1);
        }
    }

    private void UpdateMonsterList()
    {
        bottomList.UpdateList(this._uiId, selectMonsterId);
        var touched = selectMonsterId;
        // Zero or less means no selection, so the player's current monster is shown.
        if (touched <= 0)
        {
            touched = ClientData.I.CurMonsterId;
        }
        OnTouchListCell(touched);
    }

    private void OnTouchListCell(object data)
    {
        // Event data may be a boxed int or a string, since both go through ToString and int.Parse.
        int monsterId = int.Parse(data.ToString());
        var _monsterData = DataCache.GetTableData<TableMonster>((t) => { return t.id == monsterId; });
        UpdateItem(_monsterData);
        //刷新角色显示
        var monsterInfo = ClientData.I.GetMonsterInfo(monsterId);
        // Spine is shown only for owned monsters; unowned ones get the static icon below.
        if (monsterInfo != null)
        {
            monsterSpine.ShowSpine(_monsterData.spine, _monsterData.dir, 1f, false);
        }

        if (_monsterData != null)
        {
            txtName.text = _monsterData.name;
        }
        else
        {
            txtName.text = "";
        }
        //更新信息
        if (monsterInfo != null)
        {
            monsterIcon.url = "";
        }
        else if (monsterId > 0)
        {
            // An unowned monster with a positive id shows the table's pic2 icon at double scale.
            monsterIcon.url = GameCfg.MON_ICON_PATH + _monsterData.pic2;
            monsterIcon.scaleX = 2f;
            monsterIcon.scaleY = 2f;
        }
        else
        {
            monsterIcon.url = "";
            for (int i = 0; i < itemcells.Count; i++)
            {
                itemcells[i].icon = "";
            }
        }
        if (monsterId == selectMonsterId)
        {
            return;
        }
        this.selectMonsterId = monsterId;
        int index = DataCache.GetItemIndex<TableMonster>((t) => { return t.id == monsterId; });
    }

    protected override void OnHideEnd()
    {
        monsterSpine.Hide();
    }
}
