/*
 * Event data naming which RegisterPop button (Close, Cancel or Ok) raised OnClickEvent.
 */
using System;

public class RegisterClickArgs : EventArgs {
    public ClickBtnType BtnType { get; set; }
}
