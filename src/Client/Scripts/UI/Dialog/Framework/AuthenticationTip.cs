/*
 * Window that counts down the visitor's remaining time and asks whether to authenticate now.
 * OnShown sets leftTime from the config minus the SDK's online time. Each Update lowers it and
 * writes it into the "time" variable of txt_left_time. A click in the embedded RegisterPop decides
 * the outcome and closes the window, and OnHideEnd enters the game only if that click set login.
 */
using PelbeRio;
using FairyGUI;
using UnityEngine;

public class AuthenticationTip : UIWindow {

    private RegisterPop _pop;
    private GTextField txtTime;
    private bool login;
    private float leftTime;
    protected override void OnInit() {
        base.OnInit();
        txtTime = GetTextField("txt_left_time");
        _pop = (RegisterPop)GetChildByName("RegisterPop");
        _pop.OnClickEvent += OnClickEvent;
    }

    private void OnClickEvent(object obj, RegisterClickArgs args) {
        if (args != null && args.BtnType == ClickBtnType.Ok) {
            UIUtil.ShowUI(UIId.AuthenticationUI, _initParam);
        }
        else if (leftTime <= 0) {
            UIUtil.ShowTip("未实名认证，体验时间不足", 1);
        }
        else{
            login = true;
           
        }
        CloseSelf();
    }

    protected override void OnShown() {
        leftTime = GameCfg.VisitorTime - AuthorSDK.I.OnlineTime;
        UpdateTime();
    }

    protected override void OnHideEnd() {
        if (login) {
            AuthorSDK.I.EnterGame();
        }
        login = false;
    }

    private void UpdateTime() {
        txtTime.SetVar("time", AuthorSDK.sec_to_hms(leftTime)).FlushVars();
    }

    public override void Update(float dt, float now, int frame) {

        // Counting stops after the first update that reaches zero or below, so leftTime can end
        // one dt below zero.
        if (leftTime > 0) {
            leftTime -= dt;
            UpdateTime();
        }
    }
}
