/*
 * CommonPopData carries a popup's content, title, button text and a double-button flag.
 * CommonPopUI reads it from its init parameter when shown and puts the content into the frame
 * title.
 */
using PelbeRio;
using FairyGUI;

/// <summary>
/// 通用弹窗数据
/// </summary>
public class CommonPopData
{
    public bool isDouble = false;
    public string btnTitle = "OK";
    public string title = "TIP";
    public string content = "";

    /// <summary>
    /// This constructor keeps the defaults: "TIP", "OK" and a single button.
    /// </summary>
    public CommonPopData(string content)
    {
        this.content = content;
    }
    
    public CommonPopData(string content,string title,string btnTitle,bool isDouble = false)
    {
        this.content = content;
        this.title = title;
        this.btnTitle = btnTitle;
        this.isDouble = isDouble;
    }
}

public class CommonPopUI : UIWindow
{
    protected override void OnInit()
    {
        base.OnInit();
    }

    protected override void OnShown()
    {
        // Only content is displayed here; title, btnTitle and isDouble are not read.
        var data =  _initParam as CommonPopData;
        _popFrame.title = data.content;
    }
}
