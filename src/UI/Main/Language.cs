//语言，数值即 language 控制器的页号
public enum Language
{
    NONE = -1,
    EN = 0,
    CH = 1,
}
