/*
 * Runs the main screen. It wires child nodes and controllers once. On each show it resets the
 * controllers, plays the show animation, starts the main music unless muted, and subscribes to
 * game and SDK events. Touching the background sends a game-start request, and only the server
 * reply hides the screen and dispatches GAME_START; the reset event plays the show animation
 * again. The static actionOver and IsHide flags, together with gameStartAble, track the show and
 * hide animations. The per-frame Update reads them to decide when queued messages, the time-limit
 * pop and the egg guide may appear.
 */
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using PelbeRio;
using PelbeRio.Net;
using Table;
using Game.User;

public class MainUI : UIWindow
{
    public static Vector2 COIN_POS = new Vector2(220, 40);
    
    private  TopNode topNode;
    private  BottomNode bottomNode; 
    private Controller authorCtr;
    private Controller guideCtr;
    private Controller visibleCtr;
    private CollectBtn collectBtn;
    private BattleBar battleBar;
    private Controller btnBgCtr;

    public GObject collectBg;

    //是否动画播放完成
    public static bool actionOver;
    //处于隐藏状态
    public static bool IsHide;
    /// <summary>
    /// Cleared while a show or hide animation runs and set again when the show animation finishes;
    /// OnBattleStartBack ignores a successful start reply while it is false.
    /// </summary>
    private bool gameStartAble;
    /// <summary>
    /// Seconds the collect tip has been visible; ShowTip resets it and CloseCollectTip advances it.
    /// </summary>
    private float closeTime;
    private LeftNode leftNode;
    private RightNode rightNode;
    private AuthenticationBtn btnAuthor;

    protected override void OnInit()
    {
        base.OnInit();
        AddButtonEvent("btn_bg",OnTouchBg);
        topNode = GetChildByName("top_node") as TopNode;
        bottomNode = GetChildByName("bottom_node") as BottomNode;
        collectBtn = GetChildByName("btn_collect") as CollectBtn;
        battleBar = GetChildByName("battle_bar") as BattleBar;
        leftNode = GetChildByName("left_node") as LeftNode;
        rightNode = GetChildByName("right_node") as RightNode;
        btnBgCtr = getController("bg");
        guideCtr = getController("guide");
        visibleCtr = getController("visible");
        authorCtr = getController("author");
        GObject guideStart = GetChildByName("guide_start");
        collectBg = GetChildByName("tip_touch");
        collectBg.visible = false;
        // The overlay and the collect button both go to OnTouchCollectBg, which does nothing
        // unless the overlay is visible, while guide_start starts a game just as btn_bg does.
        collectBg.onClick.Add(OnTouchCollectBg);
        guideStart.onClick.Add(OnTouchBg);
        collectBtn.onClick.Add(OnTouchCollectBg);
        btnAuthor = GetChildByName("btn_author") as AuthenticationBtn;
    }

    protected override void OnShown()
    {
        authorCtr.SetSelectedIndex(0);
        guideCtr.SetSelectedIndex(0);
        visibleCtr.SetSelectedIndex(0);
        // actionOver is set here, but playShowAction just below clears it again, so it only stays
        // true once the show animation's completion callback runs.
        actionOver = true;
        gameStartAble = true;
        btnBgCtr.SetSelectedIndex(0);
        playShowAction();
        if (!BSingleton<BStorage>.I.getBool(LocalKey.MUTED))
            BMonoSingleton<AudioMgr>.I.PlayBGM(City.MUSIC_BGM_MAIN);
         BattleMgr.I.InitScene();
        NetUtils.CheckGiftInfo();

        UpdateBattleBar();
        CheckGuide();
        CheckAuthor();
        // Handlers are registered on every show; SDK authentication success reruns CheckAuthor to
        // refresh the author controller.
        AddCustomEvent(GameEvent.GAME_RESET,OnBattleAllOver);
        AddCustomEvent(GameEvent.NetBattleStartRep,OnBattleStartBack);
        AddCustomEvent(GameEvent.NetBattleOverRep,OnBattleOverBack);
        AddCustomEvent(GameEvent.NetGuideRep,OnGuideBack);   
        AddCustomEvent(GameEvent.UIUpdateCity,UpdateBattleBar);
        AddCustomEvent(GameEvent.CLICK_OFFLINE,ShowTip);
        AddCustomEvent(SDKEvent.TimeLimitEvent, OnTimeLimit);
        AddCustomEvent(SDKEvent.AuthenticationSuccess,CheckAuthor);
        
    }
    /// <summary>
    /// Set by the SDK time-limit event and consumed by CheckTimeLimitPop, so a limit that arrives
    /// during a battle waits until the battle status is none.
    /// </summary>
    private bool timeLimit = false;
    private void OnTimeLimit()
    {
        timeLimit = true;
    }

    private bool CheckTimeLimitPop()
    {
        if (BattleMgr.I.Status != BattleStatus.none)
            return false;
        if (timeLimit)
        {
            timeLimit = false;
            UIUtil.ShowUI(UIId.TimeLimitPop);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检查是否认证
    /// </summary>
    private void CheckAuthor()
    {
        authorCtr.SetSelectedIndex(0);
        // Page 1 is chosen only when certification is switched on in GameCfg and the SDK reports
        // no authentication; otherwise the controller stays on page 0.
        if (GameCfg.OpenCertification && !BMonoSingleton<AuthorSDK>.I.HasAuthentication())
        {
            authorCtr.SetSelectedIndex(1);
        }
    }
    private void OnGuideBack(object data)
    {
        // A guide reply resets the guide controller and removes the spine added by AddGuideSpine.
        guideCtr.SetSelectedIndex(0);
        HideSpine();
    }

    private bool CheckMainExtendUI()
    {
        return false;
    }

    private void CheckGuide()
    {
        
        topNode.OnShow();
        bottomNode.OnShow();
        leftNode.OnShow();
        rightNode.OnShow();
        collectBtn.OnShow();
        // Once the guide is over, cached rewards are checked and the like prompt may appear.
        // Otherwise GuideIndex 0 or below selects guide page 1, index 1 selects page 2 with the
        // guide spine, and higher indexes leave the controller as it was.
        if(ClientData.I.GuideOver)
        {
            if (!CheckMainExtendUI())
                ClientData.I.CheckCacheReward();
            CheckLike();
            return;
        }
        int guideIndex = ClientData.I.GuideIndex;
        if (guideIndex <= 0)
        {
            guideCtr.SetSelectedIndex(1);
        }
        else if (guideIndex == 1)
        {
            guideCtr.SetSelectedIndex(2);
            AddGuideSpine();
        }
    }

    /// <summary>
    /// Shows the Like window at most twice, counted by ShowLikeTime. The first time needs the
    /// farthest city's position to reach FIRST_TIP_CITY and the play count to reach
    /// FIRST_TIP_PLAY_NUM; the second uses the SECOND_ thresholds. The early return skips the table
    /// lookup when the play count is below both thresholds.
    /// </summary>
    void CheckLike()
    {
        int showLikeTime = ClientData.I.ShowLikeTime;
        if (showLikeTime >= 2)
            return;
        int playNum = ClientData.I.ShowLikePlayNum;
        if (playNum < GameCfg.FIRST_TIP_PLAY_NUM && playNum < GameCfg.SECOND_TIP_PLAY_NUM)
            return;
        // GetItemIndex gives the row position of the farthest city in TableMap; adding 1 makes the
        // first row count as 1.
        int farIndex = DataCache.GetItemIndex((TableMap t) => { return t.id == ClientData.I.FarthestCityId; }) + 1;
        if (showLikeTime <= 0)
        {
            if (farIndex >= GameCfg.FIRST_TIP_CITY && playNum >= GameCfg.FIRST_TIP_PLAY_NUM)
                UIUtil.ShowUI(UIId.Like);
        }
        else
        {
            if (farIndex >= GameCfg.SECOND_TIP_CITY && playNum >= GameCfg.SECOND_TIP_PLAY_NUM)
                UIUtil.ShowUI(UIId.Like);
        }
    }

    private void AddGuideSpine()
    {
        ShowSpine(City.RES_SPINE_GUIDE, 100);
    }

    private void UpdateBattleBar()
    {
        // The bar is full unless the current city is also the farthest reached. In that case it
        // shows the best recorded distance as a percentage of the city's configured distance, e.g.
        // 30 of 120 gives 25.
        float targetProgress = 100;
        if (ClientData.I.CurCityId == ClientData.I.FarthestCityId)
        {
            var info = ClientData.I.GetCityInfo(ClientData.I.FarthestCityId);
            var cityCfg = DataCache.GetTableData<TableMap>((TableMap t) => { return t.id == ClientData.I.FarthestCityId; });
            targetProgress = info.hisDistance * 100 / cityCfg.distance;
        }
        battleBar.progressTo(targetProgress,true);
    }

    private void OnTouchBg()
    {
        DebugMgr.SwitchDebugBtn(false);
        // Only the request is sent here; the screen changes when the NetBattleStartRep reply
        // reaches OnBattleStartBack.
        NetUtils.SendGameStart(ClientData.I.CurCityId);
    }

    //收集指引
    private void ShowTip()
    {
        // Restarting the timer gives the tip a fresh three seconds even if it was already showing.
        closeTime = 0;
        collectBg.visible = true;
    }

    private void OnTouchCollectBg()
    {
        if (collectBg.visible)
        {
            collectBg.visible = false;
           collectBtn.tipVisible.SetSelectedIndex(1);
        }
    }

    /// <summary>
    /// Called every frame from Update; once the tip has been visible for more than 3 seconds in
    /// total, it is closed as if tapped.
    /// </summary>
    private void CloseCollectTip(float dt)
    {
        if (collectBg.visible)
        {
            closeTime += dt;
            if (closeTime > 3)
            {
                OnTouchCollectBg();
            }
        }
    }

    private void OnBattleStartBack(object msg)
    {
        var response = Util.NetObjToClient<S2CBattleStartResponse>(msg);
        
        // A non-zero result is an error whose message is popped up, and nothing else changes.
        if (response.result != 0)
        {
            UIUtil.ShowPop(response.errMsg);
            return;
        }
        // The start is acted on only when BattleMgr reports being outside and no show or hide
        // animation is running.
        if (BattleMgr.I.IsOutSide() && gameStartAble)
        {
            if (!ClientData.I.GuideOver)
                NetUtils.Guide(GuideType.Normal);
            playHideAction(null,true);
            btnBgCtr.SetSelectedIndex(1);
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_START,response.gameTimes);
            if (!BSingleton<BStorage>.I.getBool(LocalKey.MUTED))
                BMonoSingleton<AudioMgr>.I.PlayBGM(City.MUSIC_BGM_GAME);
                
        }
    }

    private void OnBattleOverBack(object msg)
    {
        // Battle results are handed unchanged to the ProgressReward window.
        UIUtil.ShowUI(UIId.ProgressReward,msg);
    }

    private void OnBattleAllOver()
    {
        playShowAction();
        if (!BSingleton<BStorage>.I.getBool(LocalKey.MUTED))
            BMonoSingleton<AudioMgr>.I.PlayBGM(City.MUSIC_BGM_MAIN);
    }

    /// <summary>
    /// Both flags stay false until the show animation completes. The completion callback restores
    /// the battle bar and background controller, runs the caller's callback before rechecking guide
    /// and author, then announces UIMainActionOver and finally sets actionOver, so CheckNewMsg
    /// waits for all of it.
    /// </summary>
    public void playShowAction(PlayCompleteCallback callback = null)
    {
        visibleCtr.SetSelectedIndex(0);
        actionOver = false;
        gameStartAble = false;
        leftNode.visible = true;
        rightNode.visible = true;
        NetUtils.CheckGiftInfo();
        RefreshExtendNode();
        // Side nodes are first made visible, then hidden again while the farthest city id is below
        // 2002.
        if (ClientData.I.FarthestCityId < 2002)
        {
            leftNode.visible = false;
            rightNode.visible = false;
        }

        _showAnimate.Play(() =>
        {
            gameStartAble = true;
            battleBar.visible = true;
            btnBgCtr.SetSelectedIndex(0);
            callback?.Invoke();
            CheckGuide();
            CheckAuthor();
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.UIMainActionOver);
            actionOver = true;
            IsHide = false;
        });
    }

    public void playHideAction(PlayCompleteCallback callback = null,bool hideBar = true)
    {
       // IsHide is raised at once, but actionOver returns to true only after the hide animation,
       // when the visible controller moves to page 1.
       IsHide = true;
       
        actionOver = false;
        gameStartAble = false;

       authorCtr.SetSelectedIndex(0);
        HideExtendNode();
        if (hideBar)
        {
            battleBar.visible = false;
        }
        _hideAnimate.Play(() =>
        {
            visibleCtr.SetSelectedIndex(1);
            callback?.Invoke();
            actionOver = true;
        });
    }

    private void HideExtendNode()
    {
        if (_extendNode != null)
        {
            _extendNode.OnHide(true);
        }
        // This also closes any Guide window opened for the egg guide in CheckNewMsg.
        UIUtil.HideUI(UIId.Guide);
    }

    public override void Update(float dt,float now, int frame)
    {
        collectBtn.Update(dt);
        CheckNewMsg();
        CloseCollectTip(dt);
        btnAuthor.Update(dt);
    }

    /// <summary>
    /// Picks at most one popup per frame, in priority order. Nothing happens while an animation
    /// runs, before the guide ends, or while UIManager refuses pops; then a pending time-limit pop
    /// wins; then the next ClientData message. With no message, the egg guide points at btn_egg
    /// when the screen is shown, the left node is visible and ClientData asks for it.
    /// </summary>
    private void CheckNewMsg()
    {
        if (!actionOver)
            return;
        if (!ClientData.I.GuideOver)
            return;
        if(!BSingleton<UIManager>.I.CanShowPopMsg())
            return;
        if (CheckTimeLimitPop())
            return;
        DataMsgInfo msgInfo = ClientData.I.GetMsgInfo();
        if (msgInfo == null)
        {
            if (!IsHide && leftNode.visible)
            {
                if (ClientData.I.CheckGuideEgg())
                {
                    var icon = leftNode.GetChild("btn_egg");
                    // The icon position is relative to leftNode, so adding the node's position
                    // gives the target in the window's coordinates.
                    var pos = leftNode.position + icon.position;
                    UIUtil.ShowUI(UIId.Guide,new GuideParam(pos,icon.width,icon.height));
                }
            }
            return;
        }

        if (msgInfo.proType == PropertyType.City)
        {
            UIUtil.ShowUI(UIId.NewCityTip,msgInfo);
        }
        else if (msgInfo.proType == PropertyType.Monster)
        {
            UIUtil.ShowUI(UIId.NewMonsterTip,msgInfo);
        }
        else if (msgInfo.proType == PropertyType.Egg)
        {
            // Egg messages reuse the monster tip window.
            UIUtil.ShowUI(UIId.NewMonsterTip, msgInfo);
        }
        else
        {
            // Messages of any other property type are marked read without showing anything, so the
            // next one can come up.
            ClientData.I.ReadMsg(msgInfo.id);
        }
    }
}
