/*
 * Sets up and drives the game's FairyGUI windows on top of UIManagerBase. Startup runs in two
 * stages: InitLoadingUI registers and loads only the loading screen, and InitOtherAssets later
 * registers every other window, binds custom classes to package components, loads the packages and
 * subscribes to banner and login events. UILoop is the per-frame entry point. It updates the shown
 * windows and paces banner ads from the shared UIWindow banner counter and flag. It then hides the
 * windows queued in _closeWins and opens the ones queued in _readyWins. A successful login reply
 * opens the main screen.
 */
using System;
using UnityEngine;
using FairyGUI;
using PelbeRio;

public class UIManager : UIManagerBase
{
    protected override void Init()
    {
    }

    /// <summary>
    /// Registers only the loading screen, then loads the package of every entry in _uiResMaps at
    /// that moment, so the loading screen can appear before the rest of the assets are loaded.
    /// </summary>
    public void InitLoadingUI()
    {
        this.RegisterUI(UIId.Loading, UIType.Base, "Loading", "LoadingUI", new LoadingUI());

        foreach (var item in _uiResMaps)
        {
            string path = item.Value.packagePath;
            UIPackage.AddPackage(path);
        }
    }

    /// <summary>
    /// Runs after InitLoadingUI. The steps keep their order: classes are bound before packages are
    /// loaded, and AddPackage reads the package paths of the windows registered just before it.
    /// </summary>
    public void InitOtherAssets()
    {
        //注册字体
        FontManager.RegisterFont(FontManager.GetFont("font/HYK2GJM"), "HYLingXinJ");
        //先注册UI
        this.RegisterAllUI();
        //增加额层对象的绑定
        this.RegisterExtraClass();
        //这才是加载UI包
        this.AddPackage();

        // The click sound is looked up in the Common package, so it can only be read after
        // AddPackage has loaded that package.
        UIConfig.buttonSound = (NAudioClip)UIPackage.GetItemAssetByURL("ui://Common/ui_btn");
        // The stored mute flag turns all UI sound fully off (0) or fully on (1); there are no
        // levels in between.
        if(BStorage.I.getBool(LocalKey.MUTED))
        {
            GRoot.inst.soundVolume = 0f;
        }
        else
        {
            GRoot.inst.soundVolume = 1f;
        }
        // These SDK events keep UIWindow.BannerShowing in step with the real ad, and UILoop relies
        // on that flag to decide whether to show or hide the banner.
        BEventMgr.I.addEvent(SDKEvent.OnBannerClosed, this, this.OnBannerClosed);
        BEventMgr.I.addEvent(SDKEvent.OnBannerShow, this, this.OnBannerShow);
        BEventMgr.I.addEvent(GameEvent.NetLoginRep, this, this.OnLoginBack);
    }

    /// <summary>
    /// A null payload is ignored. A result of 0 fills the client data before the main screen opens,
    /// so that screen sees the new data. For any other code the error is only logged, and only when
    /// errMsg is empty; a failure that carries a message does nothing here.
    /// </summary>
    private void OnLoginBack(object result)
    {
        if (result == null)
        {
            return;
        }
        S2CLoginResponse response = Util.NetObjToClient<S2CLoginResponse>(result);
        if(response.result == 0)
        {
            Game.User.ClientData.I.InitNetData(response);
            //进入到首页
            UIUtil.ShowUI(UIId.Main);
        }
        else
        {
            if(string.IsNullOrEmpty(response.errMsg))
            {
                BLog.Log("登录失败 errorCode = {0}", response.result);
            }
        }
    }

    /// <summary>
    /// Each entry gives the window id, its display layer, the FairyGUI package, the component name
    /// inside that package and the handler instance. Several windows share a package (Common, Pop,
    /// SDK, 00_SDK, ADTest, Setting), and each handler is created once, here.
    /// </summary>
    private void RegisterAllUI()
    {
        this.RegisterUI(UIId.Battle, UIType.Bg, "Battle", "BattleUI", new BattleMainUI());                    //战斗界面
        this.RegisterUI(UIId.Main, UIType.Base, "Main", "MainUI", new MainUI());                         //主界面
        this.RegisterUI(UIId.CommonTip, UIType.Tip, "Common", "CommonTip", new CommonTip());                  //提示
        this.RegisterUI(UIId.NetLoading, UIType.Top, "Common", "NetLoadingUI", new NetLoadingUI());            //网络loading
        this.RegisterUI(UIId.Setting, UIType.Pop, "Setting", "SettingUI", new SettingUI());                      //设置界面
        this.RegisterUI(UIId.City, UIType.Normal, "City", "CityUI", new CityUI());                       //城市界面
        this.RegisterUI(UIId.Monster, UIType.Normal, "Monster", "MonsterUI", new MonsterUI());                 //怪物界面
        this.RegisterUI(UIId.Upgrade, UIType.Normal, "Upgrade", "UpgradeUI", new UpgradeUI());                 //升级界面
        this.RegisterUI(UIId.Shop, UIType.Normal, "Shop", "ShopUI", new ShopUI());                     //商店界面
        this.RegisterUI(UIId.Egg, UIType.Normal, "Egg", "EggUI", new EggUI());                       //抽蛋界面
        this.RegisterUI(UIId.WatchVideo, UIType.Pop, "Pop", "WatchVedio", new WatchVideoUI());               //看广告获取奖励的说明
        this.RegisterUI(UIId.SuperReward, UIType.Pop, "Pop", "SuperRewardUI", new SuperRewardUI());             //看广告获取超级奖励
        this.RegisterUI(UIId.NewCityTip, UIType.Pop, "Pop", "NewCityTip", new NewCityTip());                //解锁新城市
        this.RegisterUI(UIId.FoodSource, UIType.Pop, "Pop", "FoodSource", new FoodSource());
        this.RegisterUI(UIId.PropSynthesis, UIType.Pop, "Pop", "PropSynthesis", new PropSynthesis());
        this.RegisterUI(UIId.FoodInfo, UIType.Pop, "Pop", "FoodInfo", new FoodInfo());
        this.RegisterUI(UIId.JewelCD, UIType.Pop, "Pop", "JewelCD", new JewelCD());                      //显示CD
        // NewMonsterTip is shown with the GetItemSimple component and handler.
        this.RegisterUI(UIId.NewMonsterTip, UIType.Pop, "Pop", "GetItemSimple", new GetItemSimple());            //单个物品显示
        this.RegisterUI(UIId.ProgressReward, UIType.Pop, "Pop", "ProgressReward", new ProgressReward());
        this.RegisterUI(UIId.CommonPop, UIType.Pop, "Pop", "ComPopUI", new CommonPopUI());
        this.RegisterUI(UIId.Gift, UIType.Pop, "Gift", "GiftUI", new GiftUI());
        this.RegisterUI(UIId.TestVideo, UIType.Top, "ADTest", "VedioUI", new TestVideoUI());               //测试视频UI
        this.RegisterUI(UIId.AdLoading, UIType.Top, "ADTest", "AdLoading", new AdLoading());                //广告LOADING
        this.RegisterUI(UIId.MainExtend, UIType.Top , "SDK", "MainExtendUI", new MainExtendUI());           //拓展主界面
        this.RegisterUI(UIId.Like, UIType.Pop, "SDK", "LikeUI", new LikeUI());                       //点赞
        this.RegisterUI(UIId.Debug, UIType.Pop, "Debug", "DebugUI", new DebugUI());                    //调试界面
        this.RegisterUI(UIId.Guide, UIType.Top, "Guide", "GuideUI", new GuideUI());                           //新手引导
        this.RegisterUI(UIId.AuthenticationTip, UIType.Pop, "00_SDK", "AuthenticationTip", new AuthenticationTip());   //防沉迷提示
        this.RegisterUI(UIId.AuthenticationUI, UIType.Pop, "00_SDK", "AuthenticationUI", new AuthenticationUI());   //实名认证界面
        this.RegisterUI(UIId.PhoneRegisterUI, UIType.Top, "00_SDK", "PhoneRegisterUI", new PhoneRegisterUI());
        this.RegisterUI(UIId.TimeLimitPop, UIType.Top, "00_SDK", "TimeLimitPop", new TimeLimitPop());
        this.RegisterUI(UIId.PolicyUI, UIType.Top, "Setting", "PolicyUI", new PolicyUI());   //隐私策略
    }

    private void RegisterExtraClass()
    {
        //GM指令相关
        UIObjectFactory.SetPackageItemExtension("ui://Debug/GMNode", typeof(GMNode));
        UIObjectFactory.SetPackageItemExtension("ui://Debug/DebugBoxButton", typeof(DebugBoxButton));
        //额外拓展主界面
        UIObjectFactory.SetPackageItemExtension("ui://SDK/ExtendNode", typeof(ExtendNode));
        UIObjectFactory.SetPackageItemExtension("ui://Battle/BattleBar", typeof(BattleBar));
        UIObjectFactory.SetPackageItemExtension("ui://Battle/SkillEnergy", typeof(SkillEnergy));
        UIObjectFactory.SetPackageItemExtension("ui://Battle/BombLine", typeof(BombLine));
        UIObjectFactory.SetPackageItemExtension("ui://Battle/BattleStartEffect", typeof(BattleStartEffect));
        UIObjectFactory.SetPackageItemExtension("ui://Common/PopFrame", typeof(PopFrame));
        UIObjectFactory.SetPackageItemExtension("ui://Common/CommonBack", typeof(CommonBack));
        UIObjectFactory.SetPackageItemExtension("ui://Main/BottomNode", typeof(BottomNode));
        UIObjectFactory.SetPackageItemExtension("ui://Main/TopNode", typeof(TopNode));
        UIObjectFactory.SetPackageItemExtension("ui://Main/LeftNode", typeof(LeftNode));
        UIObjectFactory.SetPackageItemExtension("ui://Main/RightNode", typeof(RightNode));
        UIObjectFactory.SetPackageItemExtension("ui://Battle/BattleScore", typeof(BattleScore));
        UIObjectFactory.SetPackageItemExtension("ui://City/CityCell", typeof(CityCell));
        UIObjectFactory.SetPackageItemExtension("ui://City/CityInfoFrame", typeof(CityInfoFrame));
        UIObjectFactory.SetPackageItemExtension("ui://BottomList/MonsterCell", typeof(MonsterCell));
        UIObjectFactory.SetPackageItemExtension("ui://Common/ItemCell", typeof(ItemCell));
        UIObjectFactory.SetPackageItemExtension("ui://Upgrade/CityGet", typeof(CityGet));
        UIObjectFactory.SetPackageItemExtension("ui://Main/CollectBtn", typeof(CollectBtn));
        UIObjectFactory.SetPackageItemExtension("ui://Shop/ShopItem", typeof(ShopItem));
        UIObjectFactory.SetPackageItemExtension("ui://Monster/SkillTip", typeof(SkillTip));
        UIObjectFactory.SetPackageItemExtension("ui://Monster/StarNode", typeof(StarNode));
        UIObjectFactory.SetPackageItemExtension("ui://Egg/EggCell", typeof(EggCell));
        UIObjectFactory.SetPackageItemExtension("ui://Egg/EggRow", typeof(EggRow));
        UIObjectFactory.SetPackageItemExtension("ui://Egg/EggContainer", typeof(EggContainer));
        UIObjectFactory.SetPackageItemExtension("ui://Common/MonsterSpine", typeof(MonsterSpine));
        UIObjectFactory.SetPackageItemExtension("ui://Common/CommonSpine", typeof(CommonSpine));
        UIObjectFactory.SetPackageItemExtension("ui://Gift/GiftItem", typeof(GiftItem));
        UIObjectFactory.SetPackageItemExtension("ui://BottomList/BottomList", typeof(BottomList));
        UIObjectFactory.SetPackageItemExtension("ui://BottomList/CellRow", typeof(CellRow));
        UIObjectFactory.SetPackageItemExtension("ui://Battle/BattleGuide", typeof(BattleGuide));
        UIObjectFactory.SetPackageItemExtension("ui://00_SDK/RegisterPop", typeof(RegisterPop));
        UIObjectFactory.SetPackageItemExtension("ui://00_SDK/AuthenticationBtn", typeof(AuthenticationBtn));
    }
    /// <summary>
    /// Loads the fixed language, shared, background and bottom-list packages first, then the
    /// package of every registered window. A package that several windows share is passed to
    /// AddPackage once for each of those windows.
    /// </summary>
    private void AddPackage()
    {
        //语言包
        UIPackage.AddPackage("fairygui/LanguageEN");
        UIPackage.AddPackage("fairygui/LanguageCH");
        //公共包
        UIPackage.AddPackage("fairygui/Common");
        UIPackage.AddPackage("fairygui/BaseBg");
        //加载底部组件包
        UIPackage.AddPackage("fairygui/BottomList");
        //注册所有可用UI
        foreach (var item in _uiResMaps)
        {
            string path = item.Value.packagePath;
            UIPackage.AddPackage(path);
        }
    }

    /// <summary>
    /// Thin public wrapper over ShowUIByID; data and callback are passed through unchanged.
    /// </summary>
    public void ShowUI(UIId id, object data = null, UICallBack callback = null)
    {
        this.ShowUIByID(id, data, callback);
    }

    /// <summary>
    /// True only for Normal and Pop windows; Base, Bg, Tip and Top windows give false.
    /// </summary>
    public bool CheckPlayUIMusic(UIWindow ui)
    {
        if (ui._uiType == UIType.Normal || ui._uiType == UIType.Pop)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the shared CommonPop window with the text wrapped in CommonPopData, and passes handler
    /// on as the window callback.
    /// </summary>
    public void ShowPop(string content, UICallBack handler = null)
    {
        this.ShowUI(UIId.CommonPop, new CommonPopData(content), handler);
    }

    //展示小提示
    public void ShowTip(string tip, int index = 0)
    {
        // If GetUI returns no CommonTip, the tip is dropped silently.
        CommonTip tipUi = this.GetUI(UIId.CommonTip) as CommonTip;
        if (tipUi != null)
        {
            tipUi.setTip(tip, index);
        }
    }

    //检测是否可以显示弹窗类的消息
    public bool CanShowPopMsg()
    {
        // A pop-up counts whether it is already shown or only queued in _readyWins for the next
        // UILoop, so the answer also covers pop-ups requested earlier in the same frame.
        foreach (var v in this._shownUIs)
        {
            if (v.Value._uiType == UIType.Pop)
            {
                return false;
            }
        }

        foreach (var v in this._readyWins)
        {
            // Queued entries hold only an id, so the window is looked up to read its layer; ids
            // with no window are skipped.
            var ui = this.GetUI(v.uiId);
            if (ui != null && ui._uiType == UIType.Pop)
            {
                return false;
            }
        }

        return true;
    }

    private void OnUIPropMessage(object msg)
    {

    }

    /// <summary>
    /// Window updates and banner handling share one try block. An exception there is only logged,
    /// and the close and open queues below still run in that frame.
    /// </summary>
    public void UILoop(float dt, float now, int frame)
    {
        try
        {
            foreach (var v in this._shownUIs)
            {
                v.Value.Update(dt, now, frame);
            }

            //控制banner的显示将banner显示在下个界面
            if (this._bannerTimer > 0)
            {
                // The cooldown counts down only while it is positive; once it reaches zero or
                // below, a new banner request is allowed.
                this._bannerTimer -= dt;
            }

            //显示banner
            if (UIWindow.BannerCounter > 0)
            {
                // A positive BannerCounter means some window wants a banner. A request goes out
                // only when no banner is showing and the cooldown has run out. The flag is set
                // before the SDK call so the next frame does not ask again. With a BANNER_TIMER of
                // 5 and a dt of 0.02, the next request could come 250 frames later.
                if (!UIWindow.BannerShowing && this._bannerTimer <= 0)
                {
                    this._bannerTimer = GameCfg.BANNER_TIMER;
                    BLog.Log("需要展示banner，请求显示");
                    UIWindow.BannerShowing = true;
                    ADMgr.I.ShowBanner();
                }
            }
            else
            {
                // When no window wants a banner, it is hidden at once, without waiting for the
                // cooldown.
                if (UIWindow.BannerShowing)
                {
                    BLog.Log("需要关闭banner，隐藏banner");
                    UIWindow.BannerShowing = false;
                    //关闭banner
                    ADMgr.I.HideBanner();
                }
            }
        }
        catch (Exception e)
        {
            BLog.Log(e.Message);
        }

        // Queued closes are handled before queued opens within a frame.
        while (_closeWins.Count > 0)
        {
            var win = this._closeWins.Dequeue();
            win.Hide();
        }

        // Each queued request opens with its stored parameter and callback; the list is emptied
        // only after the whole loop has run.
        for (int i = 0; i < _readyWins.Count; i++)
        {
            ShowUIImmediately(_readyWins[i].uiId, _readyWins[i].openParam, _readyWins[i].callback);
        }
        _readyWins.Clear();
    }

    /// <summary>
    /// Both handlers only mirror SDK notices into UIWindow.BannerShowing; they leave BannerCounter
    /// and the cooldown untouched.
    /// </summary>
    private void OnBannerShow()
    {
        UIWindow.BannerShowing = true;
    }

    private void OnBannerClosed()
    {
        UIWindow.BannerShowing = false;
    }

    //bannerCD
    private float _bannerTimer = 0;
}
