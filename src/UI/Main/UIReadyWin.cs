/*
 * Holds the id, optional open parameter and optional callback of an interface waiting to open.
 */
using FairyGUI;

//准备打开的界面
public class UIReadyWin
{
    public UIId uiId;
    public object openParam;
    public UICallBack callback;

    public UIReadyWin(UIId id, object data = null, UICallBack func = null)
    {
        this.uiId = id;
        this.openParam = data;
        this.callback = func;
    }
}
