/*
 * Binds a UI id to its type, FairyGUI package, component name and window; properties are set only
 * in the constructor.
 */
using FairyGUI;

//UI绑定关系
public class UIRes
{
    public UIId uiId { get; private set; }
    public UIType uiType { get; private set; }
    public string packagePath { get; private set; }
    public string packageName { get; private set; }
    public string uiName { get; private set; }
    public UIWindow UIWindow { get; private set; }

    public UIRes(UIId _id, UIType _type, string _name, string _uiName, UIWindow win)
    {
        this.uiId = _id;
        this.uiType = _type;
        // A package name of "Bag" yields the path "fairygui/Bag".
        this.packagePath = "fairygui/" + _name;
        this.packageName = _name;
        this.uiName = _uiName;
        this.UIWindow = win;
    }
}
