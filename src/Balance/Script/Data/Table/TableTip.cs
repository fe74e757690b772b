namespace Table
{
    // 帮助提示表，id 即 FuncTipType
    public class TableTip
    {
        public int id;
        public string tip;
    }
}
