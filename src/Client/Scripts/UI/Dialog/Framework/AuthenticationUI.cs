/*
 * Real-name verification window. On Ok, the name and ID typed into labels n6 and n7 are checked by
 * AuthorSDK.Verification. A pass sets login and closes the window. OnHideEnd enters the game when
 * login is set and then clears the flag for the next showing.
 */
using FairyGUI;
using UnityEngine;
using PelbeRio;

/// <summary>
/// 实名认证
/// </summary>
public class AuthenticationUI : UIWindow {

    private RegisterPop _pop;
    private GLabel txtName;
    private GLabel txtId;
    private bool login;

    protected override void OnInit() {
        base.OnInit();
        this.txtName = this.GetChildByName("n6").asLabel;
        this.txtId = this.GetChildByName("n7").asLabel;
       _pop =(RegisterPop) GetChildByName("RegisterPop");
        _pop.OnClickEvent += OnClickEvent;
    }

    private void OnClickEvent(object obj, RegisterClickArgs args) {
        if (args != null && args.BtnType == ClickBtnType.Ok) {  
            // 验证
            if (AuthorSDK.I.Verification(txtName.text, txtId.text)) {
                login = true;
                CloseSelf();
            }
        }
        else
        {
            CloseSelf();
            // Any SDK limit type other than None also sends the client back to login.
            if (AuthorSDK.I.LimitType != AutherLimitType.None)
            {
                PelbeRio.BSingleton<QuickMgr>.I.BackToLogin();
            }
            // 如果是游客模式则继续登录，如果是直接进入则不允许
            login = this._initParam != null;
        }
    }

    protected override void OnShown() {
       
    }

    protected override void OnHideEnd() {
        if (login)
            AuthorSDK.I.EnterGame();
        login = false;
    }

    public override void Update(float dt, float now, int frame) {

    }
}
