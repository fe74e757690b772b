/*
 * A clickable list cell that shows one monster's icon and reflects its status through two
 * controllers. SetMonster stores the tip flags and a selection id, then assigns MonsterId, whose
 * setter reads those fields to set the icon, state and badge controllers and the selected flag.
 * Touching the cell plays an effect, marks a new monster as read on the server, and broadcasts the
 * monster id.
 */
using FairyGUI;
using PelbeRio;
using Game.User;
using Table;

public class MonsterCell : GButton
{
    public override void ConstructFromXML(FairyGUI.Utils.XML xml)
    {
        base.ConstructFromXML(xml);
        
        stateCtr = GetController("state");
        newCtr = GetController("new");
        touchEffect = GetTransition("touch");
        this.onClick.Add(OnTouchCell);
        // Starting at -1 means the first positive id always differs, so its icon is loaded.
        _monsterId = -1;
        selectId = 0;
        showAttackTip = false;
        showUpgradeTip = false;
    }

    private FairyGUI.Controller newCtr;
    private FairyGUI.Controller stateCtr;
    private Transition touchEffect;
    
    void OnTouchCell()
    {
        touchEffect.Play();
        var info = ClientData.I.GetMonsterInfo(_monsterId);
        if (info != null && info.isNew)
        {
            NetUtils.SendReadMail(_monsterId,MsgType.Monster);
        }
        BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.UIOnTouchMonsterCell,_monsterId);
    }

    private int _monsterId;

    public int MonsterId
    {
        get => _monsterId;
        set
        {
            // A zero or negative id only hides the cell; the previous id, icon and controller
            // states are kept.
            if (value <= 0)
            {
                visible = false;
                return;
            }
            visible = true;
            // Only the icon reload depends on the id changing; state, badge and selection are
            // refreshed on every assignment, so reassigning the same id picks up changed client
            // data.
            if (_monsterId != value)
            {
                _monsterId = value;
                var monsterCfg = DataCache.GetTableData<TableMonster>((TableMonster t) => { return t.id == value; });
                icon = GameCfg.MON_ICON_PATH + monsterCfg.pic;
            }
            var monsterInfo = ClientData.I.GetMonsterInfo(_monsterId);
            if (monsterInfo != null)
            {
                // State index 1 marks the current monster only when the cell belongs to the
                // Monster UI.
                if(showAttackTip && value == ClientData.I.CurMonsterId)
                    stateCtr.SetSelectedIndex(1);
                else
                {
                    stateCtr.SetSelectedIndex(0);
                }

                if (monsterInfo.isNew || (showUpgradeTip && ClientData.I.CheckMonsterUpgrade(_monsterId)))
                    newCtr.SetSelectedIndex(1);
                else
                    newCtr.SetSelectedIndex(0);

                // A positive selectId decides the selection; otherwise the current monster is
                // selected, e.g. selectId 0 and CurMonsterId 5 select only the cell showing 5.
                if (selectId > 0 && _monsterId == selectId)
                    selected = true;
                else if(selectId <=0 && _monsterId == ClientData.I.CurMonsterId)
                    selected = true;
                else
                    selected = false;
            }
            else
            {
               // State index 2 is used when the client holds no info for this monster.
               stateCtr.SetSelectedIndex(2);
            }
        }
    }

    private bool showAttackTip;
    private bool showUpgradeTip;
    private int selectId;
    public void SetMonster(int monsterId, UIId uiId,int selectId)
    {
        showAttackTip = uiId == UIId.Monster;
        showUpgradeTip = uiId == UIId.Upgrade;
        this.selectId = selectId;
        // The flags and selectId must be stored first because the MonsterId setter reads them.
        MonsterId = monsterId;
    }
}
