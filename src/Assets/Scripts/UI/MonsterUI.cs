/*
 * Shows the details of one monster chosen from a bottom list and offers the action that fits its
 * state. OnTouchMonsterCell runs on show and through the UIOnTouchMonsterCell event. It loads the
 * monster and egg table rows and sets the state controller page, and the attack and share buttons
 * then act according to that page. A matching egg reply redraws the view, a successful monster
 * change closes the window through UIManager.UIBack, and prop changes rebuild the bottom list.
 */
using PelbeRio;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using PelbeRio.Local;
using Game.User;
using PelbeRio.Net;
using Table;
using PelbeRio.Audio;
using LitJson;
using Newtonsoft.Json;
using static Table.DataCache;




public class MonsterUI : UIWindow
{
    private Controller monsterCtr;
    private Controller starCtr;
    private GButton attackBtn;
    /// <summary>
    /// Kept across hides, since only OnInit zeroes it, so reopening returns to the last viewed
    /// monster.
    /// </summary>
    private int _selectMonsterId;

   
    
    private GTextField txtMonsterName;
    private GLoader monsterIcon;
    private GLoader monsterName;
    private GLoader cityLoader;
    private GTextField descText;
    /// <summary>
    /// Egg row whose monster column equals the selected monster; the share reply handler and
    /// OnTouchShare read it.
    /// </summary>
    private TableEgg eggCfg;
    private TableMonster monsterCfg;
    private MonsterSpine monsterSpine;
    private SkillTip skillTip;
    private StarNode starNode;
    private BottomList bottomList;
    
    protected override void OnInit()
    {
        base.OnInit();
        monsterCtr = getController("state");
        monsterName = GetLoader("loader_monster_name");
        AddButtonEvent("btn_upgrade",OnTouchUpgrade);
        AddButtonEvent("btn_attack", OnTouchGO);
        AddButtonEvent("btnShield",OnTouchMonster);
        monsterIcon = GetLoader("icon");
        descText = GetTextField("txt_desc");
        cityLoader = GetLoader("loader_city");
        txtMonsterName = GetTextField("txt_monster_name");
        monsterSpine = GetChildByName("monsterSpine") as MonsterSpine;
        skillTip = GetChildByName("skillTip") as SkillTip;
        starNode = GetChildByName("starNode") as StarNode;
        bottomList = GetChildByName("bottomList") as BottomList;
        

        AddButtonEvent("btn_share",OnTouchShare);

        _selectMonsterId = 0;
    }

    protected override void OnShown()
    {
        
        
        UpdateMonster();
        AddCustomEvent(GameEvent.NetPropChange, UpdateMonster);
        AddCustomEvent(GameEvent.NetEggRep,OnShareNetBack);
        AddCustomEvent(GameEvent.NetChangeMonsterRep,OnNetChangeRep);
        AddCustomEvent(GameEvent.UIOnTouchMonsterCell,OnTouchMonsterCell);
        monsterCtr.SetSelectedIndex(1);
        // Falls back to the player's current monster when nothing has been selected yet.
        int monsterId = _selectMonsterId;
        if (monsterId <= 0)
            monsterId = ClientData.I.CurMonsterId;
        OnTouchMonsterCell(monsterId);
    }

    private void OnNetChangeRep(object data)
    {
        S2CChangeMonsterResponse response = Util.NetObjToClient<S2CChangeMonsterResponse>(data);
        if (response != null && response.result == 0)
        {
            BSingleton<UIManager>.I.UIBack();
        }
    }
    
    
    private void OnShareNetBack(object data)
    {
        S2CEggResponse msg = Util.NetObjToClient<S2CEggResponse>(data);
        if (msg != null && msg.result == 0)
        {
            // Only a reply for the egg that belongs to the monster on screen redraws that monster.
            if (eggCfg != null && eggCfg.id == msg.eggId)
            {
                if (_selectMonsterId > 0)
                    OnTouchMonsterCell(_selectMonsterId);
            }
        }
    }

    void OnTouchMonster()
    {
        if (monsterSpine != null)
            monsterSpine.OnTouchMonster();
    }

    private void UpdateMonster()
    {
        // Passes the selected id along with the window id; it is 0 before any selection.
        bottomList.UpdateList(_uiId,_selectMonsterId);
    }

    public void OnTouchMonsterCell(object data)
    {
        // The id is parsed from the payload's text, so both a boxed int and a numeric string are
        // accepted.
        int monsterId = int.Parse(data.ToString());
        var monsterInfo = ClientData.I.GetMonsterInfo(monsterId);
        monsterCfg = DataCache.GetTableData<TableMonster>((TableMonster t) => { return t.id == monsterId; });
        if (monsterInfo != null)
        {
            monsterSpine.ShowSpine(monsterCfg.spine,monsterCfg.dir);
        }

        skillTip.SetMonsterId(monsterId);
        _selectMonsterId = monsterId;
        eggCfg = DataCache.GetTableData<TableEgg>((TableEgg t) => { return t.monster == monsterId; });
        
        // An owned monster gets page 1 when it is the current monster and page 0 otherwise. An
        // unowned one gets page 4 when its egg is owned, pages 2, 3 or 5 to 7 from the egg's
        // produce type, and page 8 when the id is 0 or below.
        if (monsterInfo != null)
        {
           
            if (monsterCfg != null)
            {
                monsterName.url = GameCfg.MON_NAME_PATH_2 + monsterCfg.logo2;
                txtMonsterName.text = monsterCfg.name;
            }

            if (ClientData.I.CurMonsterId == monsterId)
            {
                monsterCtr.SetSelectedIndex(1);
            }
            else
            {
                monsterCtr.SetSelectedIndex(0);
            }

            // The star display follows the owned monster's level, while unowned monsters show one
            // star.
            starNode.Star = monsterInfo.level;
        }
        else
        {
            monsterSpine.Hide();
            monsterName.url = "";
            txtMonsterName.text = "";
            
            skillTip.HideText();
            starNode.Star = 1;
            
                
            if(monsterId > 0)
            {
                // Owning the egg needs both a TableEgg row for this monster and a ClientData egg
                // entry for that row's id.
                bool hasEgg = eggCfg != null && ClientData.I.GetEggInfo(eggCfg.id) != null;
                if (hasEgg)
                {
                    monsterCtr.SetSelectedIndex(4);
                    monsterIcon.url = GameCfg.EGG_ICON_PATH_2 + eggCfg.id;
                    // The egg icon is drawn at scale 1, while the monster picture in the other
                    // branch is drawn at scale 2.
                    monsterIcon.scaleX = 1;
                    monsterIcon.scaleY = 1;
                    hasEgg = true;
                    BLog.Log("有怪物蛋"+eggCfg.id);
                }
                else
                {
                    monsterIcon.url = GameCfg.MON_ICON_PATH + monsterCfg.pic2;
                    monsterIcon.scaleX = 2;
                    monsterIcon.scaleY = 2;
                    
                    switch (eggCfg.producetype)
                    {
                        case EggType.City :
                        {
                            monsterCtr.SetSelectedIndex(2);
                            // The description's city variable is the 1-based row position of the
                            // producing city in TableMap, e.g. the third row shows 3.
                            string cityIndex = (DataCache.GetItemIndex((TableMap t) => { return t.id == eggCfg.producevalue; }) + 1).ToString();
                            var map = DataCache.GetTableData<TableMap>((TableMap t) => { return t.id == eggCfg.producevalue; });
                            descText.SetVar("city", cityIndex).FlushVars();
                            cityLoader.icon = GameCfg.CITY_ICON_PATH + map.icon;
                            break;
                        }
                        case EggType.Shop:
                            // For shop eggs, producevalue holds the shop kind, which picks page 5,
                            // 6 or 7; any other value leaves the page unchanged.
                            int shopType = eggCfg.producevalue;
                            switch (shopType)
                            {
                                case EggShop.Store:
                                    monsterCtr.SetSelectedIndex(5);
                                    break;
                                case EggShop.Train:
                                    monsterCtr.SetSelectedIndex(6);
                                    break;
                                case EggShop.Nest:
                                    monsterCtr.SetSelectedIndex(7);
                                    break;
                            }
                            break;
                        case EggType.Egg:
                            monsterCtr.SetSelectedIndex(3);
                            break;
                           
                    }
                }
            }
            else
            {
                monsterCtr.SetSelectedIndex(8);
            }
        }
       
    }

    private void OnTouchGO()
    {
        // Only pages 0, 2, 3 and 4 react. Page 0 sends a select request and switches to page 1 at
        // once without waiting for the reply; the others open the City, Shop or Egg window.
        switch (monsterCtr.selectedIndex)
        {
            case 0:
                if (_selectMonsterId > 0)
                {
                    NetUtils.SelectMonster(_selectMonsterId);
                    monsterCtr.SetSelectedIndex(1);
                }
                break;
            case 2:
                BLog.Log("去城市获取怪兽");
                UIUtil.ShowUI(UIId.City);
                break;
            case 3:
                BLog.Log("去商店获取怪兽");
                UIUtil.ShowUI(UIId.Shop);
                break;
            case 4:
                BLog.Log("去怪物蛋获取怪兽");
                UIUtil.ShowUI(UIId.Egg);
                break;
        }
        
    }

    private void OnTouchShare()
    {
        // Pages 5 to 7 open the configured external link for that page, but the share operation
        // for the shown egg is sent whatever the page.
        switch (monsterCtr.selectedIndex)
        {
            case 5:
                DeviceMgr.OpenURL(GameCfg.FB_URL);
                break;
            case 6:
                DeviceMgr.OpenURL(GameCfg.TWITTER_URL);
                break;
            case 7:
                DeviceMgr.OpenURL(GameCfg.INS_URL);
                break;
        }
        NetUtils.SendOpeEgg(EggOpeType.Share,eggCfg.id);
    }

    private void OnTouchUpgrade()
    {
        UIUtil.ShowUI(UIId.Upgrade, _selectMonsterId);
    }

    protected override void OnHideEnd()
    {
        // The spine is hidden only after the hide transition has ended.
        monsterSpine.Hide();
    }
}
