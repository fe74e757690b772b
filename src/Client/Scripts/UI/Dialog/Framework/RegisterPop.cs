/*
 * Shared dialog frame. Its buttons btn_close, btn_cancel and btn_register each raise OnClickEvent
 * with a RegisterClickArgs naming Close, Cancel or Ok. Host windows subscribe in OnInit and branch
 * on BtnType, treating only Ok as confirmation, so changing this mapping changes their behavior.
 */
using FairyGUI;
using FairyGUI.Utils;
using System;

public class RegisterPop : GLabel {
    private GButton btnClose;
    private GButton btnCancel;
    private GButton btnRegister;
    //毫无疑问这个EventHandler同样是.NET Framework内建的类型
    //一句话总结使用目的:消除对象之间的直接链接,达到观察者模式效果
    public event EventHandler<RegisterClickArgs> OnClickEvent;

    public override void ConstructFromXML(XML xml) {
        // Children are looked up after the base build, which is when the XML content has been
        // created.
        base.ConstructFromXML(xml);
        this.btnClose = this.GetChild("btn_close").asButton;
        this.btnCancel = this.GetChild("btn_cancel").asButton;
        this.btnRegister = this.GetChild("btn_register").asButton;

        this.btnClose.onClick.Add(this.OnClickClose);
        this.btnCancel.onClick.Add(this.OnClickCancel);
        this.btnRegister.onClick.Add(this.OnClickRegister);
    }

    private void OnClickClose() {
        // The null-conditional invoke means a click with no subscriber does nothing.
        OnClickEvent?.Invoke(this, new RegisterClickArgs() {
            BtnType = ClickBtnType.Close
        });
    }

    private void OnClickCancel() {
        OnClickEvent?.Invoke(this, new RegisterClickArgs() {
            BtnType = ClickBtnType.Cancel
        });
    }

    private void OnClickRegister() {
        OnClickEvent?.Invoke(this, new RegisterClickArgs() {
            BtnType = ClickBtnType.Ok
        });
    }
}
