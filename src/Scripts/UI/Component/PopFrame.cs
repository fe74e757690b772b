/*
 * Popup whose OK and close buttons both invoke the single registered callback; if none is
 * registered, a click does nothing.
 */
using PelbeRio;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
/// <summary>
/// 带关闭和确定的弹窗
/// </summary>
public class PopFrame:GLabel
{
    GButton btnClose;
    GButton btnOK;
    UICallBack0 _handler;
    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        btnOK = GetChild("btn_ok").asButton;
        btnClose = GetChild("btn_close").asButton;
        btnOK.onClick.Add(OnTouchOK);
        btnClose.onClick.Add(OnTouchClose);
    }
    void OnTouchOK()
    {
        _handler?.Invoke();
    }

    void OnTouchClose()
    {
        _handler?.Invoke();
    }
    //注册点击按钮时调用的方法
    public void RegisterHandler(UICallBack0 callBack)
    {
        // Replaces any earlier callback, since only one is kept.
        _handler = callBack;
    }
}
