namespace Table
{
    // 升级表
    public class TableUpgrade
    {
        public int type;           // 1 力量 2 速度 3 金币 4 离线
        public int level;
        public double cost;
        public int value;          // 百分比加成
    }
}
