/*
 * A shared header bar for windows holds a back button, gold and diamond counters and a help
 * button, each shown or hidden through SetBtnVisible. ConstructFromXML binds the children and
 * subscribes to global events: currency changes refresh the titles through UpdateInfo, limit
 * events play the tip transitions, and the first main-action-over event records the gold button's
 * position for MainUI. Setting ParentUI picks the help tip from the parent window's id. The
 * diamond button opens a cooldown window, a test video window or an ad video, and the last two can
 * grant the diamond reward.
 */
using DG.Tweening;
using FairyGUI;
using FGUI.UI.Common;
using PelbeRio;
using Game.User;
using Table;
using FairyGUI.Utils;
using UnityEngine;

//通用返回按钮
public class CommonBack : GComponent
{
    private Controller backCtr;
    private Controller moneyCtr;
    private Controller helpCtr;
    private GButton btnBack;
    private GButton btnGold;
    private GButton btnDiamond;
    private GButton btnHelp;
    private Transition goldTrans;
    private Transition diamondTrans;
    private UIWindow _parent;
    /// <summary>
    /// This flag is static and shared by every instance, so only the first header to receive
    /// UIMainActionOver writes the coin position.
    /// </summary>
    private static bool _initGoldPos = false;
    private TableTip tipCfg;
    /// <summary>
    /// This tap counter is shared by every instance, and together with SettingUI's counter it
    /// unlocks the debug button.
    /// </summary>
    public static int _debugTouchTimes = 0;

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        backCtr = GetController("back");
        moneyCtr = GetController("money");
        helpCtr = GetController("help");
        btnBack = GetChild("btn_back").asButton;
        btnGold = GetChild("btn_gold").asButton;
        btnDiamond = GetChild("btn_diamond").asButton;
        btnHelp = GetChild("btn_help").asButton;
        goldTrans = GetTransition("goldTip");
        diamondTrans = GetTransition("diamondTip");
        btnBack.onClick.Add(OnTouchBack);
        btnGold.onClick.Add(OnTouchGold);
        btnDiamond.onClick.Add(OnTouchDiamond);
        btnHelp.onClick.Add(OnTouchHelp);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.UIUpdateGold, this, UpdateInfo);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.UIUpdateDiamond, this, UpdateInfo);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.UIGoldLimit, this, PlayGoldEffect);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.UIDiamondLimit, this, PlayDiamondEffect);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.UIMainActionOver, this, CheckGoldPosition);
    }

    public void OnShow()
    {
        UpdateInfo();
    }

    #region 属性
    public UIWindow ParentUI
    {
        get { return _parent; }
        // Each assignment re-evaluates the help button, so the help state only matches the parent
        // once this has been set.
        set { _parent = value; CheckHelpBtnVisible(); }
    }

    private void CheckGoldPosition()
    {
        if (_initGoldPos)
        {
            return;
        }
        _initGoldPos = true;
        // The button is converted to GRoot coordinates, so COIN_POS ends up holding a GRoot-space
        // position.
        Vector2 tmpPos = Utils.LocalToGRoot(btnGold);
        MainUI.COIN_POS.x = tmpPos.x+30;//这两个数不知道为什么有偏差
        MainUI.COIN_POS.y = tmpPos.y+25;
    }

    //帮助功能
    private void CheckHelpBtnVisible()
    {
        // Finds the tip row whose id equals the parent's tip type. With no parent, or an unmapped
        // window, the type is None, and the button only shows if the table also has a row for that
        // value.
        tipCfg = DataCache.GetTableData<TableTip>((TableTip t) => { return t.id == (int)GetTipType(); });
        if (tipCfg != null)
        {
            // Page 0 is used when a tip exists and page 1 when none does; tipCfg is also what
            // OnTouchHelp pops up.
            helpCtr.SetSelectedIndex(0);
        }
        else
        {
            helpCtr.SetSelectedIndex(1);
        }
    }
    #endregion

    #region 事件
    private void OnTouchBack()
    {
        BSingleton<UIManager>.I.UIBack();
    }

    private void OnTouchGold()
    {
        _debugTouchTimes++;
        // The debug button turns on only when both counters reach 20. This method never resets its
        // counter, so every later tap switches it on again.
        if(_debugTouchTimes>= 20 && SettingUI._debugTouchTimes >= 20)
        {
            DebugMgr.SwitchDebugBtn(true);
        }
    }

    private void OnTouchDiamond()
    {
        if (!BSingleton<ClientData>.I.CheckCanWatch()) { // 冷却中
            UIUtil.ShowUI(UIId.JewelCD);

            return;
        }
        if (GameCfg.OPEN_VIDEO_TEST) {
            UIUtil.ShowUI(UIId.TestVideo, null, (data) =>
            {
                // bool.Parse accepts only "True" or "False" text (any case), so the callback data
                // must print as one of those or the parse throws. The reward is requested only on
                // true.
                if (bool.Parse(data.ToString()))
                {
                    NetUtils.GameRecieveReward(RecieveRewardType.Diamond);
                }
            });
            return;
        }
        //反之弹窗
        string uiName = "MainUI";
        if (ParentUI != null && !string.IsNullOrEmpty(ParentUI._uiName))
        {
            uiName = ParentUI._uiName;//捕获的时候取得名字，防止后面被销毁拿不到
        }
        // The request is logged before the video plays; reward handling matches the test path.
        BMonoSingleton<SdkMgr>.I.LogRequestVideo(VideoPosition.AddDiamond);
        BSingleton<ADMgr>.I.PlayVideo(uiName, (data) => {
            if (bool.Parse(data.ToString()))
            {
                NetUtils.GameRecieveReward(RecieveRewardType.Diamond);
            }
        });
    }

    private void OnTouchHelp() {

        if (tipCfg != null) {
            UIUtil.ShowPop(tipCfg.tip);
        }
        
    }

    private FuncTipType GetTipType() {

        // Without a parent window there is no help tip.
        if (ParentUI == null) {
            return FuncTipType.None;
        }
        switch (ParentUI._uiId)
        {
            case UIId.Monster:
                return FuncTipType.MonsterUI;
            case UIId.Upgrade:
                return FuncTipType.UpgradeUI;
            case UIId.Egg:
                return FuncTipType.MonsterEgg;
        }

        return FuncTipType.None;
    }
  
    public void PlayGoldEffect()
    {
        goldTrans.Play();
    }
    public void PlayDiamondEffect()
    {
        diamondTrans.Play();
        // The transition plays whether the cooldown window or the watch-video window follows.
        if (!BSingleton<ClientData>.I.CheckCanWatch())
        {
            UIUtil.ShowUI(UIId.JewelCD, null, null);
            return;
        }
        UIUtil.ShowUI(UIId.WatchVideo, null, null);
    }
    #endregion

    #region 功能
    public void UpdateInfo()
    {

        var data = LocalData.getUser("");
        // Both titles are formatted from the ClientData totals.
        btnGold.title = Util.NumberToString(BSingleton<ClientData>.I.Gold);
        btnDiamond.title = Util.NumberToString(BSingleton<ClientData>.I.Diamond);
    }


    /// <summary>
    /// Gold and diamond share the money flag; with no arguments, only the back button is visible.
    /// </summary>
    public void SetBtnVisible(bool back=true, bool money = false,bool help=false)
    {

        btnBack.visible = back;
        btnGold.visible = money;
        btnDiamond.visible = money;
        btnHelp.visible = help;
    }


    public void OnHideEnd()
    {

    }

    #endregion
}
