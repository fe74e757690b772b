//界面层级类型
public enum UIType
{
    /// <summary>
    /// Members take the values 0 to 5 in declared order, from Bg up to Top.
    /// </summary>
    Bg,
    Base,
    Normal,
    Pop,
    Tip,
    Top,
}
