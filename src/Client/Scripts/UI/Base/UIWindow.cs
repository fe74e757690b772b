/*
 * Base window for every screen, built on FairyGUI's Window. RegisterUI fills in the id, type,
 * package and name, and OnInit uses them to set the sorting band, build the content pane and wire
 * optional child widgets. Assigning the content pane parses semicolon tags from its user data;
 * these choose scale effects and a shade shared by all windows. ShowUI stores the open data and
 * callback before FairyGUI's lifecycle runs the show hook. Hiding runs the close effect, then
 * OnHide fires the callback and tells the manager to drop the id, while a static counter of shown
 * Pop windows decides when the shade hides.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using PelbeRio;

public class UIWindow : Window
{

    //===================================================================
    // 静态常量
    //===================================================================
    private static GComponent _shadeUI;
    /// <summary>
    /// Goes up on each Pop show and down on each Pop hide; the shade stays visible while it is
    /// above zero.
    /// </summary>
    public static int BannerCounter = 0;

    //===================================================================
    // 实例变量
    //===================================================================
    private bool isPlayingAnimation;
    public UIId _uiId {get;set;}
    public UIType _uiType {get;set;}
    public UIId _preUiId {get;set;}
    public string _uiName {get;set;}
    public string _packageName {get;set;}
    public Language _language { get; set; }
    public PopFrame _popFrame { get; private set; }             //带close的pop面板
    public CommonBack _comBack { get; private set; }           //通用返回按钮
    public ExtendNode _extendNode { get; private set; }         //扩展节点
    public CommonSpine _commonSpine { get; private set; }       //通用spine
    public object _initParam {get; private set;}
    public object _callBackData { get; set; }
    public UICallBack _callBack{ get; set;}
    public bool _isHistoryReturn {get;set;}
    /// <summary>
    /// Tags parsed from the content pane's user data, compared as whole strings such as show, hide
    /// or shade.
    /// </summary>
    private List<string> _customData = new List<string>();
    protected Transition _showAnimate { get; set; }
    protected Transition _hideAnimate { get; set; }
    //===================================================================
    // 静态方法
    //===================================================================
    public static bool BannerShowing { get; set; }
    //===================================================================
    // 实例方法
    //===================================================================
    protected override void OnInit()
    {
        // Must be set before contentPane is assigned, because the setter's parse step gives a new
        // shade a sorting order one below this value, e.g. 199 for a Pop window at 200.
        sortingOrder = UIManagerBase.GetSortOrderByType(_uiType);
        contentPane = UIPackage.CreateObject(_packageName, _uiName).asCom;
        modal = false;

        isPlayingAnimation = false;
        _showAnimate = this.contentPane.GetTransition("showAnimate");
        _hideAnimate = this.contentPane.GetTransition("hideAnimate");

        GObject obj = contentPane.GetChild("popFrame");
        if (obj != null)
        {
            _popFrame = obj as PopFrame;
            //注册继续退出函数
            _popFrame.RegisterHandler(CloseSelf);
        }

        GObject back = contentPane.GetChild("comBack");
        if (back != null)
        {
            _comBack = back as CommonBack;
            _comBack.ParentUI = this;
        }

        GObject extend = contentPane.GetChild("extendNode");
        if (extend != null)
        {
            _extendNode = extend as ExtendNode;
            _extendNode.parentUI = this;
        }

        GObject commonSpine = contentPane.GetChild("commonSpine");
        if (commonSpine != null)
        {
            _commonSpine = commonSpine as CommonSpine;
        }
        // Resetting to NONE makes the SetLanguage call in DoShowAnimation apply on the first show;
        // later shows with the same language return early.
        _language = Language.NONE;
    }

    /// <summary>
    /// Data and callback are stored first so they are already set when Show starts the window's
    /// show flow.
    /// </summary>
    public void ShowUI(object _data, UICallBack _callback)
    {
        _initParam = _data;
        this._callBack = _callback;

        Show();
    }

    /// <summary>
    /// Replaces the base show animation. It plays the open sound when the manager allows it,
    /// notifies the back button and extension node, and calls OnShown. With the show tag it scales
    /// the pane from 0.1 to 1 over 0.2 seconds, keeping isPlayingAnimation true until the scale
    /// finishes.
    /// </summary>
    protected override void DoShowAnimation()
    {     
        // 播放UI音效
        if (BSingleton<UIManager>.I.CheckPlayUIMusic(this)) {
            AudioMgr.I.PlaySound(City.MUSIC_UI_OPEN, false);
        }

        if (_comBack != null) {
            _comBack.OnShow();
        }
        OnShown();
        this.SetLanguage(Language.EN);

        if (_extendNode != null) {
            _extendNode.OnShow(_uiName);
        }
        if (_customData.Contains("show"))
        {
            isPlayingAnimation = true;
            contentPane.SetPivot(0.5f, 0.5f);
            ActUtil.ScaleTo(contentPane, 0.1f, 1.0f, 0.2f, () =>
            {
                isPlayingAnimation = false;
            });
        }
        else if (_showAnimate != null)
        {
            isPlayingAnimation = true;
        }
        // Every shown Pop counts toward BannerCounter whether or not it is tagged shade; only
        // shade-tagged ones turn the shared shade on.
        if(_uiType == UIType.Pop)
        {
            ++BannerCounter;
            if (_customData.Contains("shade") && _shadeUI != null)
            {
                _shadeUI.visible = true;
            }
        }
    }

    protected override void DoHideAnimation()
    {
        // Drops every custom event this window registered through AddCustomEvent before any
        // closing effect runs.
        PelbeRio.BSingleton<BEventMgr>.I.removeEvent(this);

        // 播放UI音效
        if (BSingleton<UIManager>.I.CheckPlayUIMusic(this)) {
            AudioMgr.I.PlaySound(City.MUSIC_UI_CLOSE, false);
        }

        if (_extendNode != null) {
            _extendNode.OnHide(true);
        }

        // Close effects are tried in order: the hide tag scales from 1 to 0.1 in 0.2 seconds,
        // otherwise the hideAnimate transition plays, otherwise the window hides at once. Each
        // path ends in HideImmediately, which leads to OnHide.
        if (_customData.Contains("hide"))
        {
            ActUtil.ScaleTo(contentPane, 1f, 0.1f, 0.2f, HideImmediately);
            return;
        }
        if (_hideAnimate != null)
        {
            ActUtil.PlayTransition(_hideAnimate, HideImmediately);
        }
        else
        {
            HideImmediately();
        }
    }

    protected override void OnHide()
    {
        if(this._callBack != null){
            // The callback receives _callBackData, which is set while the window is open; a null
            // callback is skipped.
            this._callBack(this._callBackData);
        }

        // 隐藏spine
        this.HideSpine();

        this.OnHideEnd();

        if (this._comBack != null) {
            this._comBack.OnHideEnd();
        }
        // This call is what finally takes the window out of the manager's shown map after a hide
        // request.
        BSingleton<UIManager>.I.RemoveUIId(_uiId);

        if (_uiType == UIType.Pop)
        {
            --BannerCounter;
            if(_customData.Contains("shade") && _shadeUI != null)
            {
                // The shade stays visible only while another Pop is still counted; e.g. with two
                // Pops open, closing one leaves the counter at 1 and the shade on.
                _shadeUI.visible = BannerCounter > 0;
            }
        }
    }

    protected virtual void OnHideEnd()
    {

    }

    /// <summary>
    /// 刷新扩展节点
    /// </summary>
    protected void RefreshExtendNode()
    {
        if (_extendNode != null)
        {
            _extendNode.Refresh();
        }
    }

    /// <summary>
    /// 展示spine
    /// </summary>
    protected void ShowSpine(string name, bool loop = true, bool autoPlay = true
        , UICallBack0 callBack0 = null)
    {
        // Both overloads do nothing without a commonSpine child; autoPlay plays the clip named
        // animation.
        if(_commonSpine != null)
        {
            _commonSpine.ShowSpine(name, loop, callBack0);
            if(autoPlay)
            {
                PlaySpine();
            }
        }
    }

    protected void ShowSpine(string name, float scale, bool autoPlay = true,
        UICallBack0 callBack0 = null)
    {
        if (_commonSpine != null)
        {
            _commonSpine.ShowSpine(name, scale, callBack0);
            if (autoPlay)
            {
                PlaySpine();
            }
        }
    }


    protected void PlaySpine(string animation = "animation")
    {
        if (_commonSpine != null)
        {
            _commonSpine.Play(animation);
        }
    }

    protected void HideSpine()
    {
        if (_commonSpine != null)
        {
            _commonSpine.Hide();
        }
    }

    /// <summary>
    /// Goes through the manager rather than hiding directly, so history, pending requests and the
    /// close queue are updated.
    /// </summary>
    public void CloseSelf()
    {
        //关闭界面 需要将历史记录界面也关闭掉
       BSingleton<UIManager>.I.HideUI(_uiId);
    }

    /// <summary>
    /// 不要在这里面做逻辑，只能作表现 
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="now"></param>
    public virtual void Update(float dt, float now, int frame)
    {
    }

    private void LogError(string name, string type)
    {
        // Message format is [uiName] has no Child named:[name].
        BLog.LogError("[" + _uiName + "] has no " + type + " named:[" + name + "].");
    }

    protected GObject GetChildByName(string name)
    {
        GObject gObject = contentPane.GetChild(name);
        if (gObject == null)
        {
            LogError(name, "Child");
        }
        return gObject;
    }

    protected GObject GetChildInGroup(string name, GGroup group)
    {
        GObject gObject = contentPane.GetChildInGroup(group, name);
        if (gObject == null)
        {
            LogError(name, "Child");
        }
        
        return gObject;
    }

    protected Controller getController(string name)
    {
        Controller controller = contentPane.GetController(name);
        if (controller == null)
        {
            LogError(name, "Controller");
        }
        return controller;
    }

    protected Transition getTransition(string name)
    {
        Transition transition = contentPane.GetTransition(name);
        if (transition == null)
        {
            LogError(name, "Transition");
        }
        return transition;
    }

    protected GButton GetButton(string name)
    {
        // A missing child is logged twice, once by GetChildByName and once with the expected type.
        GObject gObject = GetChildByName(name);
        if (gObject == null)
        {
            LogError(name, "GButton");
        }
        return gObject.asButton;
    }


    protected GTextField GetTextField(string name)
    {
        GObject gObject = GetChildByName(name);
        if (gObject == null)
        {
            LogError(name, "GTextField");
        }
        return gObject.asTextField;
    }

    protected GLoader GetLoader(string name)
    {
        GObject gObject = GetChildByName(name);
        if (gObject == null)
        {
            LogError(name, "GLoader");
        }
        return gObject.asLoader;
    }

    protected GList GetList(string name)
    {
        GObject gObject = GetChildByName(name);
        if (gObject == null)
        {
            LogError(name, "GList");
        }
        return gObject.asList;
    }

    protected GProgressBar GetProgressBar(string name)
    {
        GObject gObject = GetChildByName(name);
        if (gObject == null)
        {
            LogError(name, "GProgressBar");
        }
        return gObject.asProgress;
    }

    protected GImage GetImage(string name)
    {
        GObject gObject = GetChildByName(name);
        if (gObject == null)
        {
            LogError(name, "GImage");
        }
        return gObject.asImage;
    }

    protected GGraph GetGraph(string name)
    {
        GObject gObject = GetChildByName(name);
        if (gObject == null)
        {
            LogError(name, "GGraph");
        }
        return gObject.asGraph;
    }


    /// <summary>
    /// Returns the button so the caller can keep it; the EventCallback1 overload returns nothing.
    /// </summary>
    protected GButton AddButtonEvent(string btnName, EventCallback0 callback0)
    {
        GButton gButton = GetButton(btnName);
        if (gButton != null)
        {
            gButton.onClick.Add(callback0);
        }
        return gButton;
    }

    protected void AddButtonEvent(string btnName, EventCallback1 callback1)
    {
        GButton gButton = GetButton(btnName);
        if (gButton != null)
        {
            gButton.onClick.Add(callback1);
        }
    }

    protected void AddCustomEvent(string evtName, BEventCallback0 callback0)
    {
        // Events are keyed to this window so DoHideAnimation can remove them all at once.
        PelbeRio.BSingleton<BEventMgr>.I.addEvent(evtName, this, callback0);
    }

    protected void AddCustomEvent(string evtName, BEventCallback1 callback1)
    {
        PelbeRio.BSingleton<BEventMgr>.I.addEvent(evtName, this, callback1);
    }

    /// <summary>
    /// 格式示例
    /// show: 弹框大小从0.1 ->1  ==0.1 ->1
    /// shade：显示遮罩
    /// </summary>
    private void ParseUserData()
    {
        string userData = contentPane.baseUserData;
        if (userData != null)
        {
            // Splits on ';' with no trimming; e.g. show;shade yields show and shade, while show;
            // shade yields a tag with a leading space that matches nothing.
            string[] ary = userData.Split(';');
            _customData.Clear();
            foreach(var _data in ary)
            {
                _customData.Add(_data);
            }
            if (_customData.Contains("show"))
            {
                // Pre-shrinks the pane so the show tag's scale-in starts at 0.1.
                contentPane.SetScale(0.1f, 0.1f);
            }
            if (_customData.Contains("shade") && _shadeUI == null)
            {
                _shadeUI = UIPackage.CreateObject("Common", "ShadeMenu").asCom;
                // Placed one sorting step below the window that creates it and resized with the
                // root; later windows reuse it at that same order.
                _shadeUI.sortingOrder = sortingOrder - 1;
                _shadeUI.MakeFullScreen();
                _shadeUI.AddRelation(GRoot.inst, RelationType.Size);
                _shadeUI.fairyBatching = true;
                GRoot.inst.AddChild(_shadeUI);
            }
        }
    }

    override public GComponent contentPane {
        get {
            return _contentPane;
        }
        set {
            // Reassigning the same pane does nothing. A new pane replaces the old child, has its
            // tags parsed and is stretched to this window's size.
            if (_contentPane != value) {
                if (_contentPane != null)
                    RemoveChild(_contentPane);
                
                _contentPane = value;
                if (_contentPane != null) {
                    ParseUserData();
                    gameObjectName = _contentPane.gameObjectName;
                    AddChild(_contentPane);
                    _contentPane.MakeFullScreen();
                    _contentPane.AddRelation(this, RelationType.Size);
                    _contentPane.fairyBatching = true;
                }
            }
        }
    }

    public void SetLanguage(Language language)
    {
        if (this._language == language) {
            return;
        }
        this._language = language;
        this.UpdateLanguageCtr(contentPane, language);
    }

    private void UpdateLanguageCtr(GComponent com, Language language)
    {
        Controller ctr = com.GetController("language");
        if (ctr != null) {
            // The language enum's integer value selects the controller page, so page order must
            // match the enum.
            ctr.SetSelectedIndex((int) language);
        }

        // Recurses into every child component, so nested widgets with their own language
        // controller are switched too.
        foreach (var child in com._children) {
            if (child is GComponent) {
                UpdateLanguageCtr((GComponent)child, language);       
            }
        }
    }

    protected void OnClickWatchVideo() {

        // With the video test flag on, the TestVideo window is shown instead, and its callback
        // data is parsed as a bool and passed to OnVideoResult.
        if (GameCfg.OPEN_VIDEO_TEST) {
            UIUtil.ShowUI(UIId.TestVideo, callback: (object data)=> {
                OnVideoResult(bool.Parse(data.ToString()));
            });
            return;
        }
        // Position defaults to AddDiamond; City, NewCityTip and any id not listed keep that
        // default.
        string position = VideoPosition.AddDiamond;
        switch (_uiId) {
            case UIId.Gift: position = VideoPosition.Gift; break;
            case UIId.Egg: position = VideoPosition.OpenContainer; break;
            case UIId.NewMonsterTip: position = VideoPosition.DoubleGold; break;
            case UIId.SuperReward: position = VideoPosition.SettleReward; break;
            case UIId.ProgressReward: position = VideoPosition.SettleReceive; break;
            case UIId.City:
            case UIId.NewCityTip: break;

        }
        SdkMgr.I.LogRequestVideo(position);
        // The request is logged with its position before the video plays, and the result returns
        // through OnVideoResult, which subclasses override.
        ADMgr.I.PlayVideo(_uiName, OnVideoResult);
    }

    protected virtual void OnVideoResult(bool success) {
    }
}
