//弹窗点击的按钮
public enum ClickBtnType
{
    /// <summary>
    /// As the first member, Ok has value 0, so an unset ClickBtnType reads as Ok.
    /// </summary>
    Ok,
    Cancel,
    Close,
}
