//界面回调
public delegate void UICallBack(object data);
/// <summary>
/// Same callback shape, but with no data argument.
/// </summary>
public delegate void UICallBack0();
