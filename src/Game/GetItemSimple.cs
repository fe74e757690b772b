/*
 * Shows a reward popup whose layout depends on the item kind in the DataMsgInfo passed as the init
 * parameter: egg, monster, gold or offline earnings. OnShown picks a page of the type controller,
 * fills icons or text, and marks the message as read. For a monster it first plays a looping
 * hatching spine inside the node graph; when that animation completes, SwitchAni removes it and
 * reveals the monster spine behind the shade controller. A successful video requests offline gold
 * or a double reward, and hiding releases the spines.
 */
using PelbeRio;
using FairyGUI;
using Game.User;
using Spine;
using Spine.Unity;
using Table;
using UnityEngine;

public class GetItemSimple : UIWindow
{
    /// <summary>
    /// Animation played on track 0 of the hatching spine.
    /// </summary>
    private readonly string ANI_NAME = "animation";
    private Controller type;
    private MonsterSpine monsterSpine;
    private GTextField textGold;
    private GLoader loaderEgg;
    private GLoader loaderIncu;
    private SkeletonAnimation _spineIncu;
    private GoWrapper wrapper;
    private GGraph node;
    private GameObject spineObj;
    private CommonSpine bgSpine;
    private Controller shade;
    
    protected override void OnInit()
    {
        base.OnInit();
        node = GetGraph("node");
        type = getController("type");
        monsterSpine = GetChildByName("monsterSpine") as MonsterSpine;
        textGold = GetTextField("txt_gold");
        loaderEgg = GetLoader("loader_egg");
        loaderIncu = GetLoader("loader_fuhua");
        bgSpine = GetChildByName("commonSpine") as CommonSpine;
        AddButtonEvent("receive", Receive);
        AddButtonEvent("double_receive", OnClickWatchVideo);
        // The shade controller belongs to the monster spine component, so monsterSpine must be
        // looked up before this line.
        shade = monsterSpine.GetController("shade");
    }

    private void PlayBg()
    {
        bgSpine.ShowSpine(City.RES_SPINE_BGEFFECT, 100, null);
        bgSpine.Play("animation");
    }
    
    protected override void OnShown()
    {
        // etcId is read as an egg id for eggs and as a monster id for monsters.
        var msg = _initParam as DataMsgInfo;
        var propertyType = msg.proType;
        if (propertyType == PropertyType.Egg)
        {
            PlayBg();
            AudioMgr.I.PlaySound(City.MUSIC_UI_GET_ITEM);
            BLog.Log("怪物蛋弹出窗口");
            // Type pages used here: 0 for gold and offline, 1 for monster, 2 for egg.
            type.SetSelectedIndex(2);
            var selectEgg =
                DataCache.GetTableData<TableEgg>((t) => { return t.id == msg.etcId; });
            loaderEgg.icon = GameCfg.EGG_ICON_PATH_2 + selectEgg.pic;
        }
        else if (propertyType == PropertyType.Monster)
        {
            // Page 0 of shade stays until the hatching animation finishes; SwitchAni moves it to
            // page 1.
            shade.SetSelectedIndex(0);
            AudioMgr.I.PlaySound(City.MUSIC_UI_GET_ITEM);
            type.SetSelectedIndex(1);
            var selectMonster =
                DataCache.GetTableData<TableMonster>((t) => { return t.id == msg.etcId; });
            //砸蛋动画
            var selectEgg =
                DataCache.GetTableData<TableEgg>((t) => { return t.monster == msg.etcId; });
            // The egg shown before hatching is the row whose monster column equals the monster id,
            // not the row with that id.
            loaderIncu.icon = GameCfg.EGG_ICON_PATH_2 + selectEgg.pic;
            loaderIncu.SetScale(0.7f, 0.7f);
            PlayAniIncubation();
            BLog.Log("怪物弹出窗口");
        }
        else if (propertyType == PropertyType.Gold)
        {
            PlayBg();
            BLog.Log("双倍奖励");
            type.SetSelectedIndex(0);
        }
        else if (propertyType == PropertyType.Offline)
        {
            PlayBg();
            BLog.Log("离线收益");
            type.SetSelectedIndex(0);
            textGold.text = "x" + Util.NumberToString(msg.currentV);
            // Only offline earnings listen for this event, so the gold text can change while the
            // window stays open.
            AddCustomEvent(GameEvent.UIRefreshOfflineGold, UpdateGold);
        }
        
        ClientData.I.ReadMsg(msg.id);
    }

    private void UpdateGold(object data)
    {
        if (data != null)
        {
            // The payload is turned to text and parsed as a float, e.g. a payload of 1500 is shown
            // as "x" plus NumberToString(1500f).
            textGold.text ="x"+Util.NumberToString(float.Parse(data.ToString()));
        }
    }

    protected override void OnVideoResult(bool success)
    {
        if (success)
        {
            var msg = _initParam as DataMsgInfo;
            if (msg.proType == PropertyType.Offline)
            {
                NetUtils.GetOfflineGold(true);
            }
            else
            {
                NetUtils.GameRecieveReward(RecieveRewardType.Double, "");
            }
            CloseSelf();
        }
    }

    public void PlayAniIncubation()
    {
        spineObj = SpineFactory.I.GetSpineObject(City.RES_SPINE_INCUBATION);

        _spineIncu = spineObj.GetComponent<SkeletonAnimation>();
        _spineIncu.state.SetAnimation(0, ANI_NAME, true);
        wrapper = new GoWrapper(spineObj);
        wrapper.SetScale(100, 100);
        node.SetNativeObject(wrapper);
        Vector3 scale = new Vector3(0.7f, 0.7f, 0.7f);
        _spineIncu.transform.localScale = scale;
        // Complete fires at the end of the first loop, and SwitchAni then swaps the hatching spine
        // for the monster.
        _spineIncu.state.Complete += SwitchAni;
    }

    private void SwitchAni(TrackEntry trackEntry)
    {
        Object.Destroy(spineObj);
        loaderIncu.icon = null;
        shade.SetSelectedIndex(1);
        var msg = _initParam as DataMsgInfo;
        var selectMonster = DataCache.GetTableData<TableMonster>((t) => { return t.id == msg.etcId; });
        monsterSpine.ShowSpine(selectMonster.spine, selectMonster.dir);
        PlayBg();
    }

    /// <summary>
    /// The plain receive button always requests offline gold with false, whichever item kind is
    /// shown.
    /// </summary>
    private void Receive()
    {
        NetUtils.GetOfflineGold(false);
        CloseSelf();
    }

    protected override void OnHideEnd()
    {
        monsterSpine.Hide();
        if (bgSpine!=null)
        {
            bgSpine.Hide();
        }
        RemoveSpine();        
    }

    /// <summary>
    /// Returns the hatching spine to the factory pool and clears the reference, so a second call
    /// does nothing.
    /// </summary>
    private void RemoveSpine()
    {
        if (spineObj != null)
        {
            SpineFactory.I.RecoveryToPool(spineObj);
            spineObj = null;
        }
    }
}
