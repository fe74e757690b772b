/*
 * Phone registration window. The player sends a code to a typed number, then submits the number
 * and code through the embedded RegisterPop. Sending starts a cooldown of
 * GameCfg.SendPhoneInterval seconds: the send button is grayed and untouchable, and the "timer"
 * controller shows the countdown. Update counts the cooldown down, and EnableSend restores the
 * button when it runs out. An SDK success event for the commit-code action registers the account
 * and closes the window.
 */
using FairyGUI;
using UnityEngine;
using PelbeRio;

public class PhoneRegisterUI : UIWindow {
    private Controller timeCtr;
    private RegisterPop _pop;
    private GLabel txtTel;
    private GLabel txtCode;
    private GButton btnSend;
    private GTextField txtTime;

    private float timer;
    /// <summary>
    /// True only while the cooldown runs; Update returns early otherwise.
    /// </summary>
    private bool sending;

    protected override void OnInit() {
        base.OnInit();
        txtTel = GetChildByName("n4").asLabel;
        txtCode = GetChildByName("n5").asLabel;
        txtTime = GetTextField("txt_timer");
        btnSend = AddButtonEvent("btn_send", OnClickSend);
        timeCtr = getController("timer");
        _pop = (RegisterPop)GetChildByName("RegisterPop");
        _pop.OnClickEvent += OnClickEvent;
    }

    private void OnClickSend() {
        // The number is checked before any state changes, so an invalid number shows a tip and
        // leaves the button usable.
        if (AuthorSDK.I.IsMobilePhone(txtTel.text)) {
            UIUtil.ShowTip("验证码已发送，请注意查收", 1);
            sending = true;
            btnSend.grayed = true;
            btnSend.touchable = false;
            timeCtr.SetSelectedIndex(1);
            timer = GameCfg.SendPhoneInterval;
            AuthorSDK.I.GetPhoneCode(txtTel.text);
        }
        else {
            UIUtil.ShowTip("请输入正确的手机号", 1);
        }
    }

    private void UpdateSendText() {
        // The cast truncates, so 4.7 seconds left shows as "4 s".
        txtTime.text = (int) timer+ " s";
    }
    private void OnClickEvent(object obj, RegisterClickArgs args) {
        if (args != null && args.BtnType == ClickBtnType.Ok) {
            // 验证电话号码
            if (!AuthorSDK.I.IsMobilePhone(txtTel.text)) {
                UIUtil.ShowTip("请输入正确的手机号", 1);
                return;
            }
            if (string.IsNullOrEmpty(txtCode.text)) {
                UIUtil.ShowTip("验证码不能为空", 1);
                return;
            }
            // The window stays open here and waits for the SDK success event to call TryToLogin.
            AuthorSDK.I.CommitPhoneCode(txtTel.text, txtCode.text);
        }
        else {
            CloseSelf();
        }
    }

    protected override void OnShown() {
        AddCustomEvent(SDKEvent.PhoneRegisterFailed,OnPhoneFailed);
        AddCustomEvent(SDKEvent.PhoneRegisterSuccess, OnPhoneSuccess);
        // Each show resets the cooldown, so reopening the window allows sending again.
        EnableSend();
    }

    private void EnableSend() {
        timeCtr.SetSelectedIndex(0);
        sending = false;
        btnSend.grayed = false;
        btnSend.touchable = true;
    }

    private void OnPhoneFailed(object data) {
       
    }

    private void OnPhoneSuccess(object data) {
        // The event data is unboxed as an int action code. Only the commit-code action leads to
        // registration, so success for sending a code does nothing.
        if ((int)data == Sms.SmsSdk.ActionCommitCode)
            TryToLogin();
    }
    private void TryToLogin() {
        AuthorSDK.I.ResigterAccount(txtTel.text);
        CloseSelf();
    }

    protected override void OnHideEnd() {
        // Stops the countdown on hide; the button is restored on the next show.
        sending = false;
    }

    public override void Update(float dt, float now, int frame) {
        if (sending == false)
            return;
        timer -= dt;
        // Example: with an interval of 60 and dt 0.016, about 3750 frames pass before timer drops
        // below zero and sending is enabled again.
        if (timer < 0) {
            EnableSend();
        }
        else {
            UpdateSendText();
        }
    }
}
